using UnityEngine;
using System.Collections.Generic;
using BestHTTP;

/// <summary>
/// Wraps one paged API request at a time. Calling Load again abandons the previous request, so only
/// the latest call's callback reports.
/// </summary>
public class ApiDataProtocol<T> {
	
	private HTTPRequest request;
	
	#region DataLoaded
    public delegate void DataLoaded(bool success, int page, int per, Pagination pagination, T data);
	#endregion
	
	public ApiDataProtocol() {
		
	}
	
	public void Load(string api, DataLoaded callback, int page = 1, int per = 10) {
		if (request != null) {
			request.Abort();
			request.Dispose();
		}

		string apiurl = api;
		// Relative paths are resolved by Manager.GetAPIUrl. Anything starting with "http", https
		// included, is used as given.
		if (!apiurl.StartsWith("http")) {
			apiurl = Manager.instance.GetAPIUrl(api);
		}

		// A page of 0 or less sends no paging parameters. Example: "videos?tag=3" with page 2 and
		// per 10 becomes "videos?tag=3&page=2&per=10".
		if (page > 0) {
			if (apiurl.IndexOf("?") > -1) {
				apiurl += "&page=" + page.ToString() + "&per=" + per.ToString();
			}
			else {
				apiurl += "?page=" + page.ToString() + "&per=" + per.ToString();
			}
		}
		
		// Every failure path but an abort reports success false with null pagination and default(T),
		// so callers must check the flag before using data.
		request = new HTTPRequest(new System.Uri(apiurl), false, false, (req, res) => {
			if (req.State != HTTPRequestStates.Finished) {
				// A request aborted by a later Load does not report.
				if (callback != null && req.State != HTTPRequestStates.Aborted) {
					callback(false, page, per, null, default(T));
				}
				return;
			}
		
			if (!Manager.instance.HTTPCheck(req, res)) {
				if (callback != null) {
					callback(false, page, per, null, default(T));
				}
				return;
			}
			
			try{
				JsonData<T> data = FastJson.Deserialize<JsonData<T>>(res.DataAsText);
				
				// Success is decided by the code field in the body, not only by the HTTP status.
				if (data.code != 200) {
					if (callback != null) {
						callback(false, page, per, null, default(T));
					}
					return;
				}	
			
				if (callback != null) {
					callback(true, page, per, data.pagination, data.data);
				}
			}
			catch (System.Exception e) {
				if (callback != null) {
					callback(false, page, per, null, default(T));
				}
				
				Debug.Log(e.Message);
				Debug.Log(e.StackTrace);
			}
			
			request.Dispose();
			request = null;
			res.Dispose();
		});
		
		request.Send();
	}

	/// <summary>
	/// Resends the last request. After a completed load the request is null and this does nothing.
	/// </summary>
	public void Retry() {
		if (request != null) {
			request.Send();
		}
	}
}

public class ExplorationTagInfo {
	public int uid;
	public string name;
	public uint count;
}

public class ExplorationCategoryInfo {
	public int uid;
	public string name;
	public string thumbnail;
	public string alt_thumbnail;
	public List<VideoTagInfo> tags;
}

public class ExplorationData {
	public List<ExplorationTagInfo> tags;
	public List<ExplorationCategoryInfo> categories;
}

public class Pagination {
	public uint current_page;
	public uint total_pages;
	public uint total_count;
	public uint size;
}

public class JsonData<T> {
	public int code;
	public string message;
	public Pagination pagination;
	public T data;
}

public class JsonDataStatus {
	public int code;
	public string message;
}
