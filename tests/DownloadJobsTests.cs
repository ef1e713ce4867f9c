/*
 * Drives the app's per-card download flow through host commands, then checks the card's UI and the
 * files on disk. Helpers find a card by index and read its download button sprite as the job
 * state. They also derive the card's three file paths from an MD5 of its uid plus a fixed suffix,
 * and read the saved downloads list. Queue and Download take the gaze-then-tap path a user takes.
 * Stalled holds the server's request lock so a second job can be queued or cancelled while
 * requests are blocked. Some tests replace host with a new session on the same data folder, so the
 * app reloads its saved state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The download job: a card's download button, the queue with cancel, delete, restart, and playing
/// the downloaded copy, through the host and the API stand-in.
/// </summary>
public class DownloadJobsTests : HostTest {
	/// <summary>
	/// Waits until the card at index 2 has a title, so the first page is filled, then runs half a
	/// second more; the test fails here if that takes over five seconds.
	/// </summary>
	public DownloadJobsTests() {
		Assert.True(WaitUntil(() => TextAt(Card(2) + "/Title") != ""));
		Run("wait 0.5");
	}

	static string Card(int i) {
		return "Menu/VideoList/Item" + i;
	}

	/// <summary>
	/// Reads the uid from the card's component, so it names whatever video fills that slot at the
	/// moment of the call.
	/// </summary>
	static int Uid(int card) {
		return Find(Card(card)).GetComponent<SceneVideoItemBase>().GetVideoInfo().uid;
	}

	/// <summary>
	/// The tests read the sprite name as the job state: download when idle, stop while queued or
	/// running, delete once finished.
	/// </summary>
	static string Sprite(int card) {
		return Find(Card(card) + "/Download/Button").GetComponent<Image>().sprite.name;
	}

	/// <summary>
	/// The card's video, thumbnail and avatar files, named as the app names them.
	/// </summary>
	string[] Files(int card) {
		// Every file of a video shares this stem; for uid 7 the hash input is "7veerdownloads".
		string stem = Path.Combine(dataDir, "downloads", MD5.Md5Sum(Uid(card) + "veerdownloads"));
		// The order is fixed and callers index into it: 0 the video, 1 the thumbnail, 2 the
		// avatar, whose name carries a u before the extension.
		return new[] { stem + ".mp4", stem + ".jpg", stem + "u.jpg" };
	}

	bool NoFiles(int card) {
		// True only when none of the three exist, so a lone leftover thumbnail counts as files
		// present.
		return !Files(card).Any(File.Exists);
	}

	JArray Downloaded() {
		// The list is read again on every call; File.ReadAllText throws if the file does not exist
		// yet.
		return JArray.Parse(File.ReadAllText(Path.Combine(dataDir, "downloads", "veerdownloads.info")));
	}

	int[] DownloadedUids() {
		// The uids in the order the list holds them, so tests check both membership and order.
		return Downloaded().Select(v => (int)v["uid"]).ToArray();
	}

	/// <summary>
	/// Gazes the card's download button, which offers the qualities, and taps quality res.
	/// </summary>
	void Queue(int card, int res) {
		// The 0.1-second wait gives the quality panel frames to appear before it is checked.
		Run("look " + Card(card) + "/Download/Button", "wait 0.1");
		Assert.True(Shown(Card(card) + "/Download/Resolutions"));
		// Quality indexes follow the media list: the test below taps Res1 and expects the file of
		// media[1].
		Run("look " + Card(card) + "/Download/Resolutions/Res" + res, "tap");
	}

	void Download(int card) {
		Queue(card, 0);
		// Returns only once the job has finished, since delete is the sprite of a completed
		// download.
		Assert.True(WaitUntil(() => Sprite(card) == "delete"));
	}

	/// <summary>
	/// Holds the API stand-in's request lock while the action runs: requests wait, as on a stalled
	/// network, and go on once it returns.
	/// </summary>
	void Stalled(Action action) {
		// Reaches the server's private gate field by reflection; while this thread holds it, any
		// request the app sends waits until Exit.
		object gate = typeof(ApiServer).GetField("gate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
		Monitor.Enter(gate);
		try {
			action();
		} finally {
			// Released in finally, so a failing assertion inside the action does not leave the
			// server blocked for the rest of the test and its cleanup.
			Monitor.Exit(gate);
		}
	}

	[Fact]
	public void ChosenQualityIsQueuedDownloadedWithProgressAndListed() {
		// Quality 1 rather than 0, so the file check can tell the chosen media entry was fetched.
		Queue(0, 1);
		Assert.Equal("stop", Sprite(0));
		Assert.Equal("Waiting...", TextAt(Card(0) + "/Download/Progress/Text"));

		// What the card shows at each progress report (the card hears it first).
		List<float[]> shown = new List<float[]>();
		// Added after Queue, so it sees only later reports; it records the reported progress with
		// the bar's fill while the card still shows progress and the stop sprite.
		DownloadManager.instance.downloadProgressDelegate += (id, progress, status) => {
			if (status == DownloadStatus.Downloading && Shown(Card(0) + "/Download/Progress") && Sprite(0) == "stop") {
				shown.Add(new[] { progress, Find(Card(0) + "/Download/Progress/Bar").GetComponent<Image>().fillAmount });
			}
		};
		Assert.True(WaitUntil(() => Sprite(0) == "delete"));
		Assert.NotEmpty(shown);
		Assert.True(shown[0][0] > 0);
		// The bar must already equal the reported value, showing the card handled that same report
		// before this handler ran.
		Assert.Equal(shown[0][0], shown[0][1]);
		Assert.False(Shown(Card(0) + "/Download/Progress"));

		string[] files = Files(0);
		VideoInfo info = Find(Card(0)).GetComponent<SceneVideoItemBase>().GetVideoInfo();
		// Compares bytes with the server's file named after the media[1] URL, proving the chosen
		// quality was saved as the video.
		Assert.Equal(File.ReadAllBytes(Path.Combine(server.DataDir, "files", Path.GetFileName(info.media[1].url))), File.ReadAllBytes(files[0]));
		Assert.True(File.Exists(files[1]) && File.Exists(files[2]));
		JToken entry = Downloaded().Single();
		Assert.Equal(info.uid, (int)entry["uid"]);
		// The saved entry points at local copies: a single media item and the thumbnail, both as
		// file URLs.
		Assert.Equal("file://" + files[0], (string)entry["media"].Single()["url"]);
		Assert.Equal("file://" + files[1], (string)entry["thumbnail"]["url_normal_medium"]);
	}

	[Fact]
	public void CancellingTheWaitingSecondKeepsTheFirstsFiles() {
		Queue(0, 0);
		// The first job has started writing before the server is stalled, so the second job waits
		// behind it.
		Assert.True(WaitUntil(() => File.Exists(Files(0)[1])));
		Stalled(() => {
			Queue(1, 0);
			Assert.Equal("stop", Sprite(1));
			// A queued card's stop button cancels at once, with no confirmation, even while
			// requests are blocked.
			Run("look " + Card(1) + "/Download/Button", "tap");
			Assert.Equal("download", Sprite(1));
			Assert.True(File.Exists(Files(0)[1]));
		});

		Assert.True(WaitUntil(() => Sprite(0) == "delete"));
		Assert.True(Files(0).All(File.Exists));
		Assert.Equal(new[] { Uid(0) }, DownloadedUids());
		// Half a second more lets the queue move on, so the checks below show the cancelled job
		// was not resumed.
		Run("wait 0.5");
		Assert.True(NoFiles(1));
		Assert.Equal("download", Sprite(1));
		// A bare look moves the gaze off first, so the button is gazed afresh and its quality
		// panel opens again.
		Run("look", "wait 0.1", "look " + Card(1) + "/Download/Button", "wait 0.1");
		Assert.True(Shown(Card(1) + "/Download/Resolutions"));
	}

	[Fact]
	public void CancellingTheDownloadingOneRemovesItsFilesAndTheQueueMovesOn() {
		Queue(0, 0);
		Assert.True(WaitUntil(() => File.Exists(Files(0)[1])));
		Stalled(() => {
			Queue(1, 0);
			// Cancels the running job while the second waits; its partial files are gone before
			// the stall ends.
			Run("look " + Card(0) + "/Download/Button", "tap");
			Assert.Equal("download", Sprite(0));
			Assert.True(NoFiles(0));
		});

		// Once requests flow again, the queue moves to the second job.
		Assert.True(WaitUntil(() => Sprite(1) == "delete"));
		Assert.True(Files(1).All(File.Exists));
		Assert.True(NoFiles(0));
		Assert.Equal(new[] { Uid(1) }, DownloadedUids());
	}

	[Fact]
	public void DownloadThatCannotReachTheServerIsDroppedAndCanBeQueuedAgain() {
		// With the server down, the job fails and the card returns to download, leaving no files.
		server.Stop();
		Queue(0, 0);
		Assert.True(WaitUntil(() => Sprite(0) == "download"));
		Assert.True(NoFiles(0));

		// Listens on the same port, so the session's existing URL reaches it; using stops it at
		// the end of the block.
		using (ApiServer again = ApiServer.Start(server.Port, null)) {
			Download(0);
			Assert.True(Files(0).All(File.Exists));
			Assert.Equal(new[] { Uid(0) }, DownloadedUids());
		}
	}

	[Fact]
	public void QueueAndDownloadedListSurviveARestart() {
		Download(2);
		// The user picks a quality and leaves the app at once, while the video is being fetched.
		Queue(0, 0);
		// Quits right after queuing; the missing video file shows the job was still pending when
		// the session ended.
		Run("quit");
		Assert.False(File.Exists(Files(0)[0]));

		// A new session on the same data folder resumes the pending job with no further tap.
		host = new HostSession(server.Url, dataDir, "Main");
		Assert.True(WaitUntil(() => TextAt(Card(2) + "/Title") != ""));
		Assert.True(WaitUntil(() => Sprite(0) == "delete"));
		Assert.Equal("delete", Sprite(2));
		Assert.True(Files(0).All(File.Exists) && Files(2).All(File.Exists));
		// The earlier download stays first and the resumed one is appended after it.
		Assert.Equal(new[] { Uid(2), Uid(0) }, DownloadedUids());
	}

	[Fact]
	public void QueuedVideosWithoutThumbnailDownloadIntoANewFolder() {
		// Saved queue items with no thumbnail: one with the creator's avatar online, one with it
		// already on the phone; no downloads folder yet.
		JArray queue = new JArray();
		// Two entries in the shape the app saves its queue, each with an empty thumbnail URL: the
		// first keeps its avatar URL from the server, the second points at a local file.
		foreach (JObject video in Api("/playlists/1")["videos"].Take(2)) {
			string avatar = queue.Count == 0 ? (string)video["user"]["profile"]["avatar_url"] : "file://" + Path.Combine(server.DataDir, "files", "avatar3.png");
			queue.Add(new JObject { ["video_id"] = video["uid"], ["url"] = video["media"][0]["url"], ["thumbnailurl"] = "", ["avatar_url"] = avatar, ["originalInfo"] = video });
		}
		// Written before the new session starts, which then finds the queue on load.
		File.WriteAllText(Path.Combine(dataDir, "queue.info"), queue.ToString());
		Assert.False(Directory.Exists(Path.Combine(dataDir, "downloads")));

		host = new HostSession(server.Url, dataDir, "Main");
		Assert.True(WaitUntil(() => TextAt(Card(1) + "/Title") != "" && Sprite(0) == "delete" && Sprite(1) == "delete"));
		Assert.Equal(new[] { Uid(0), Uid(1) }, DownloadedUids());
		// The avatar is checked only for the first entry, the one whose avatar came from the
		// server.
		Assert.True(File.Exists(Files(0)[0]) && File.Exists(Files(0)[2]) && File.Exists(Files(1)[0]));
	}

	[Fact]
	public void DeletingAfterConfirmRemovesFilesAndEntryAndCancelKeepsThem() {
		Download(0);
		string confirm = Card(0) + "/Download/ConfirmDelete";
		// On a finished card a tap opens the confirmation instead of deleting.
		Run("look " + Card(0) + "/Download/Button", "tap");
		Assert.True(Shown(confirm));
		Run("look " + confirm + "/Cancel", "tap");
		Assert.False(Shown(confirm));
		Assert.True(Files(0).All(File.Exists));
		Assert.Equal("delete", Sprite(0));

		// Delete works without waiting frames: files and saved entry are gone and the card is
		// reset, so the quality choices open again.
		Run("look " + Card(0) + "/Download/Button", "tap", "look " + confirm + "/Delete", "tap");
		Assert.True(NoFiles(0));
		Assert.Empty(Downloaded());
		Assert.Equal("download", Sprite(0));
		Run("look " + Card(0) + "/Download/Button", "wait 0.1");
		Assert.True(Shown(Card(0) + "/Download/Resolutions"));
	}

	[Fact]
	public void DownloadedVideoPlaysFromItsLocalCopy() {
		Download(0);
		Run("look " + Card(0) + "/Play", "tap");
		Assert.True(WaitUntil(() => Shown("Player") && TextAt("Player/VR/Controls/Title") != ""));

		// With the local copy the player reports resolution index -2, opens the saved file's URL
		// and disables the quality button, which carries a fixed label.
		Assert.Equal(-2, PlayerUIController.instance.GetCurrentResolutionIndex());
		Assert.Equal("file://" + Files(0)[0], Find("Player/Video").GetComponent<MediaPlayerCtrl>().m_strFileName);
		Assert.False(Find("Player/VR/Controls/Quality/Button").GetComponent<Button>().interactable);
		Assert.Equal("已下载", TextAt("Player/VR/Controls/Quality/Button/Text"));
	}
}
