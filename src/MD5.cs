using System.Text;

public static class MD5 {
	/// <summary>
	/// Lowercase hex MD5 of the UTF-8 text.
	/// </summary>
	public static string Md5Sum(string text) {
		byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text));
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < hash.Length; i++) {
			sb.Append(hash[i].ToString("x2"));
		}
		return sb.ToString();
	}
}
