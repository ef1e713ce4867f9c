/*
 * Drives the app through a host session to test the video player from end to end. It covers
 * starting playback from menu cards, the VR and flat controls, the end-of-video countdown, quality
 * choice, a video that fails to open while the server is down, and the recommendation chain.
 * PlayCard waits until a card is ready, taps its play button and waits until the player is shown
 * and playing. TapControl first reveals hidden VR controls with a tap on empty space. Tests that
 * change Video.duration, device resolutions or idle time make those changes before PlayCard so
 * that the new playback picks them up.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = MediaPlayerCtrl.MEDIAPLAYER_STATE;

/// <summary>
/// The player jobs through the host: play from a menu card, the controls, the end of a video,
/// quality, a video that cannot be opened, and the recommendation chain.
/// </summary>
public class PlayerJobsTests : HostTest {
	/// <summary>
	/// Ends with a slash so that control names can be appended directly.
	/// </summary>
	const string Controls = "Player/VR/Controls/";

	/// <summary>
	/// Looks up the component again on every access, so it always reads the player object in the
	/// current scene.
	/// </summary>
	static MediaPlayerCtrl Video { get { return Find("Player/Video").GetComponent<MediaPlayerCtrl>(); } }
	static PlayerVRUI VR { get { return Find("Player/VR").GetComponent<PlayerVRUI>(); } }
	/// <summary>
	/// Null when the player has no current video, which lets tests check that going home or back
	/// cleared it.
	/// </summary>
	static string Playing { get { VideoInfo info = PlayerUIController.instance.GetCurrentVideoInfo(); return info != null ? info.title : null; } }

	static bool Interactable(string path) {
		return Find(path).GetComponent<Selectable>().interactable;
	}

	/// <summary>
	/// Taps a menu card's play button once the card is shown, and waits for the video to play.
	/// </summary>
	void PlayCard(string card) {
		// A tap on a card that has no title yet or does not block raycasts would be ignored, so
		// the wait comes first.
		WaitCard(card);
		// The final bare look moves the gaze off the button after the tap.
		Run("look " + card + "/Play", "tap", "look");
		WaitPlaying();
	}

	void WaitCard(string card) {
		// A card counts as ready once its title text is filled and its CanvasGroup blocks
		// raycasts, with a limit of 8 on the wait.
		Assert.True(WaitUntil(() => TextAt(card + "/Title") != "" && Find(card).GetComponent<CanvasGroup>().blocksRaycasts, 8));
	}

	void WaitPlaying(string title = null) {
		// A null title accepts any video; a given title must match Playing, which is how tests see
		// that Next or Prev switched videos.
		Assert.True(WaitUntil(() => Shown("Player") && Video.GetCurrentState() == State.PLAYING && (title == null || Playing == title), 6));
	}

	/// <summary>
	/// Taps a control of the VR player, first showing the controls with a tap on empty space.
	/// </summary>
	void TapControl(string name) {
		// The controls take gaze taps only while controllerCanvas blocks raycasts, so hidden
		// controls are shown first by tapping while looking at nothing.
		if (!VR.controllerCanvas.blocksRaycasts) {
			Run("look", "tap");
			Assert.True(WaitUntil(() => VR.controllerCanvas.blocksRaycasts, 2));
		}
		Run("look " + Controls + name, "tap");
	}

	[Fact]
	public void PlayFromCardFadesToPlayerAtDefaultQualityWithPlaylistAndReportsView() {
		WaitCard("Menu/VideoList/Item0");
		Run("look Menu/VideoList/Item0/Play", "tap", "look", "wait 0.5");
		Assert.True(Shown("Menu"));
		Assert.False(Shown("Player"));
		// Half a second after the tap the menu is still up and the fade is partly opaque, so the
		// switch to the player waits on the fade.
		Assert.InRange(Find("HUD/HUDCanvas/Fade").GetComponent<Image>().color.a, 0.1f, 0.99f);

		Assert.True(WaitUntil(() => Shown("Player") && !Shown("Menu"), 2));
		WaitPlaying("Sunrise over the Bay");
		// With no device setting, the 1080 rendition of the first video is opened.
		Assert.EndsWith("/files/video01_1080.mp4", Video.m_strFileName);
		PlayerUIController ctrl = PlayerUIController.instance;
		// Both sphere materials follow the video's stereo type, here left-right.
		Assert.StartsWith("LeftLeftRight", ctrl.leftSphereRenderer.sharedMaterial.name);
		Assert.StartsWith("RightLeftRight", ctrl.rightSphereRenderer.sharedMaterial.name);
		Assert.Equal(Titles(Api("/playlists/1")["videos"]), PlaylistManager.instance.playlist.Select(v => v.title).ToArray());
		// The view is reported asynchronously, hence the wait.
		Assert.True(WaitUntil(() => server.Views.Any(v => v.VideoId == 101 && v.FromType == "Video"), 3));
		Assert.True(WaitUntil(() => !Shown("HUD/HUDCanvas/Fade"), 2));
	}

	[Fact]
	public void QualityFallsToHighestBelowDefaultAndMaterialsFollowStereoType() {
		// With a default of 900 there is no exact match, so the highest rendition below it is
		// used: 1080 is over 900 and 720 is picked.
		Device.DefaultResolution = 900;
		PlayCard("Menu/VideoList/Item1");
		Assert.Equal("Coral Garden", Playing);
		Assert.EndsWith("/files/video05_720.mp4", Video.m_strFileName);
		Assert.StartsWith("LeftTopBottom", PlayerUIController.instance.leftSphereRenderer.sharedMaterial.name);
		Assert.StartsWith("RightTopBottom", PlayerUIController.instance.rightSphereRenderer.sharedMaterial.name);

		// The next video is mono, so both eyes switch to the Normal material while 720 is still
		// chosen.
		TapControl("Next");
		WaitPlaying("First Tracks");
		Assert.EndsWith("/files/video09_720.mp4", Video.m_strFileName);
		Assert.StartsWith("Normal", PlayerUIController.instance.leftSphereRenderer.sharedMaterial.name);
		Assert.StartsWith("Normal", PlayerUIController.instance.rightSphereRenderer.sharedMaterial.name);
	}

	[Fact]
	public void PlayPauseAndGazeSeek() {
		PlayCard("Menu/VideoList/Item0");
		TapControl("PlayPause");
		Assert.Equal(State.PAUSED, Video.GetCurrentState());
		Assert.Equal("play", Find(Controls + "PlayPause").GetComponent<Image>().sprite.name);
		// While paused the seek position must not move, which is checked again after 0.3 s.
		int paused = Video.GetSeekPosition();
		Run("wait 0.3");
		Assert.Equal(paused, Video.GetSeekPosition());
		TapControl("PlayPause");
		Assert.Equal(State.PLAYING, Video.GetCurrentState());
		Assert.Equal("pause", Find(Controls + "PlayPause").GetComponent<Image>().sprite.name);

		// The bar is 600 wide: a gaze 150 right of its centre is 75% of the 10 s video.
		Run("look " + Controls + "SeekBar 150 0", "wait 0.3");
		// The preview slider follows the gaze before any tap: 0.75 of 10 s is 7.5 s, which shows
		// as 00:07, so the preview time drops the fraction.
		Assert.Equal(0.75f, Find(Controls + "SeekBar/Preview").GetComponent<Slider>().value, 3);
		Assert.Equal("00:07", TextAt(Controls + "SeekBar/PreviewTime"));
		// Gazing alone does not seek; the playback position stays near the start until the tap
		// commits it.
		Assert.True(Video.GetSeekBarValue() < 0.5f);
		Run("tap");
		// The upper bound of 0.8 leaves room for playback to advance after the seek.
		Assert.InRange(Video.GetSeekBarValue(), 0.75f, 0.8f);
	}

	[Fact]
	public void NextAndPrevStepThroughPlaylistAndPrevIsDisabledAtItsStart() {
		PlayCard("Menu/VideoList/Item0");
		// At the first playlist video Prev is disabled and Next is enabled.
		Assert.False(Interactable(Controls + "Prev"));
		Assert.True(Interactable(Controls + "Next"));

		TapControl("Next");
		WaitPlaying("Coral Garden");
		Assert.True(Interactable(Controls + "Prev"));
		TapControl("Prev");
		WaitPlaying("Sunrise over the Bay");
		Assert.False(Interactable(Controls + "Prev"));
	}

	[Fact]
	public void ControlsHideWhenIdleTapShowsThemGazeKeepsThemAndRecenterResetsHead() {
		// A 1 s idle time keeps the hide waits short, and it is set before playback starts.
		Find("Player/VR").GetComponent<PlayerVRUI>().uiIdleTime = 1;
		PlayCard("Menu/VideoList/Item0");
		CanvasGroup controls = VR.controllerCanvas;
		Assert.True(WaitUntil(() => controls.alpha == 0, 1));

		Run("look", "tap");
		Assert.True(WaitUntil(() => controls.alpha == 1 && controls.blocksRaycasts, 1));
		// Shown by a tap on empty space, they hide when left idle.
		Assert.True(WaitUntil(() => controls.alpha == 0, 2));
		Run("tap");
		Assert.True(WaitUntil(() => controls.alpha == 1 && controls.blocksRaycasts, 1));
		// Gazing at a control for 1.5 s, longer than the idle time, keeps them up, and they stay
		// up 0.5 s after the gaze leaves, so idle time counts from when the gaze moved away.
		Run("look " + Controls + "Title", "wait 1.5");
		Assert.Equal(1, controls.alpha);
		Run("look", "wait 0.5");
		Assert.Equal(1, controls.alpha);
		Assert.True(WaitUntil(() => controls.alpha == 0 && !controls.blocksRaycasts, 1.5f));

		Run("tap");
		Assert.True(WaitUntil(() => controls.blocksRaycasts, 1));
		// Compares with the count before the tap to prove that exactly one recenter happened.
		int recentered = GvrViewer.Instance.RecenterCount;
		// The head is turned first so that an identity pose afterwards shows the reset.
		Run("head 10 90");
		TapControl("Recenter");
		Assert.Equal(recentered + 1, GvrViewer.Instance.RecenterCount);
		Assert.Equal(Quaternion.identity, EngineHost.HeadPose);
		Run("look");
		Assert.True(WaitUntil(() => controls.alpha == 0, 2));
	}

	[Fact]
	public void ViewModeSwitchesToFlatWhereDragTurnsCameraAndBackStopsPlayer() {
		PlayCard("Menu/VideoList/Item0");
		TapControl("ViewMode");
		Assert.True(WaitUntil(() => Shown("Player/Flat") && !Shown("Player/VR"), 1));
		// Flat mode turns VR mode off and hides the reticle.
		Assert.False(GvrViewer.Instance.VRModeEnabled);
		Assert.False(Shown("HUD/HUDCanvas/Reticle"));
		Assert.Equal("Sunrise over the Bay", TextAt("Player/Flat/Title"));

		Run("look", "swipe 100");
		float yaw = Camera.main.transform.localRotation.eulerAngles.y;
		// A swipe of 100 turns the camera by 5 to 10 degrees; the extra 0.01 allows for float
		// error at 10.
		Assert.InRange(yaw, 5f, 10.01f);

		Run("wait 0.3", "look Player/Flat/ViewMode", "tap");
		Assert.True(WaitUntil(() => Shown("Player/VR") && !Shown("Player/Flat"), 1));
		Assert.True(GvrViewer.Instance.VRModeEnabled);
		Run("wait 0.3");
		TapControl("ViewMode");
		Assert.True(WaitUntil(() => Shown("Player/Flat"), 1));

		// Back from the flat player stops the video and clears the current one.
		Run("look Player/Flat/Back", "tap", "look");
		Assert.True(WaitUntil(() => Shown("Menu") && !Shown("Player"), 3));
		Assert.Equal(State.NOT_READY, Video.GetCurrentState());
		Assert.Null(Playing);
	}

	/// <summary>
	/// Percentage strings of the view events for one uid, in the order they were recorded, so exact
	/// sequences can be compared.
	/// </summary>
	static string[] Checkpoints(int uid) {
		return Mixpanel.Events.Where(e => e.name == "观看视频" && (int)e.properties["视频id"] == uid).Select(e => (string)e.properties["检查点百分比"]).ToArray();
	}

	/// <summary>
	/// Counts the completion events recorded for one uid.
	/// </summary>
	static int Completions(int uid) {
		return Mixpanel.Events.Count(e => e.name == "看完视频" && (int)e.properties["视频id"] == uid);
	}

	[Fact]
	public void EndCountsDownToNextCancelHoldsReplayRestartsAndCheckpointsOncePerPlayback() {
		// A 2 s video and a 2 s countdown keep the test short.
		Video.duration = 2;
		VR.nextVideoTime = 2;
		PlayCard("Menu/VideoList/Item0");
		Assert.True(WaitUntil(() => Video.GetCurrentState() == State.END, 3));
		// At the end the Title control already names the next video, while Playing still reports
		// the finished one.
		Assert.Equal("Coral Garden", TextAt(Controls + "Title"));
		Assert.True(Shown(Controls + "NextProgress"));
		Assert.True(WaitUntil(() => TextAt(Controls + "NextInfo").EndsWith("秒后即将播放"), 1));
		Assert.True(WaitUntil(() => Find(Controls + "NextImage").GetComponent<RawImage>().texture != null, 2));
		Assert.Equal("Sunrise over the Bay", Playing);
		WaitPlaying("Coral Garden");
		// One full playback logs each checkpoint once, in rising order, and one completion.
		Assert.Equal(new[] { "0%", "5%", "10%", "20%", "50%", "90%", "95%", "100%" }, Checkpoints(1));
		Assert.Equal(1, Completions(1));

		Assert.True(WaitUntil(() => Video.GetCurrentState() == State.END, 3));
		// Cancelling hides the cancel button and holds at END: 2.5 s later, past the 2 s
		// countdown, the same video remains and NextInfo shows a fixed label.
		TapControl("NextCancel");
		Assert.False(Shown(Controls + "NextCancel"));
		Run("look", "wait 2.5");
		Assert.Equal(State.END, Video.GetCurrentState());
		Assert.Equal("Coral Garden", Playing);
		Assert.Equal("下一个视频", TextAt(Controls + "NextInfo"));
		Assert.Equal(1, Completions(5));

		TapControl("Replay");
		WaitPlaying("Coral Garden");
		Assert.True(Video.GetSeekBarValue() < 0.2f);
		// Replay starts over from the beginning, and a second 0% checkpoint shows that checkpoints
		// reset with each playback.
		Assert.Equal(2, Checkpoints(5).Count(c => c == "0%"));
	}

	[Fact]
	public void LastVideoOfPlaylistHasNoNextAndEndsWithAllWatched() {
		Video.duration = 1;
		WaitCard("Menu/VideoList/Item0");
		// Pages the menu forward so that the last playlist video is reachable as Item3.
		Run("look Menu/VideoList/Next", "tap");
		Assert.True(WaitUntil(() => TextAt("Menu/VideoList/Item3/Title") == "Harbour at Night", 3));
		PlayCard("Menu/VideoList/Item3");
		Assert.False(Interactable(Controls + "Next"));
		Assert.True(Interactable(Controls + "Prev"));

		Assert.True(WaitUntil(() => Video.GetCurrentState() == State.END, 2));
		// With no next video, the end shows a message instead of a countdown and offers only
		// Replay.
		Assert.Equal("已经都看完啦", TextAt(Controls + "Title"));
		Assert.False(Shown(Controls + "PlayPause"));
		Assert.False(Shown(Controls + "NextProgress"));
		Assert.True(Shown(Controls + "Replay"));
	}

	[Fact]
	public void QualityItemsListQualitiesAboveDeviceDisabledAndChoiceResumesThere() {
		// Caps the device at 1080, so the quality entry above it (Res2) is listed but disabled.
		Device.HighestResolution = 1080;
		PlayCard("Menu/VideoList/Item0");
		Assert.Equal("Full HD 1080p", TextAt(Controls + "Quality/Button/Text"));
		Assert.False(Shown(Controls + "Quality/Res0"));
		TapControl("Quality/Button");
		Assert.True(Shown(Controls + "Quality/Res0"));
		Assert.Equal("HD 720p", TextAt(Controls + "Quality/Res0/Text"));
		Assert.Equal("Full HD 1080p", TextAt(Controls + "Quality/Res1/Text"));
		Assert.True(Interactable(Controls + "Quality/Res0"));
		Assert.False(Interactable(Controls + "Quality/Res2"));

		// Lets playback run so that the resume position can be compared with a non-zero value.
		Run("wait 1");
		int at = Video.GetSeekPosition();
		TapControl("Quality/Res0");
		Assert.True(WaitUntil(() => Video.m_strFileName.EndsWith("/files/video01_720.mp4") && Video.GetCurrentState() == State.PLAYING, 3));
		// The new rendition resumes within 500 units of where the old one was.
		Assert.InRange(Video.GetSeekPosition(), at, at + 500);
		Assert.Equal("HD 720p", TextAt(Controls + "Quality/Button/Text"));
	}

	[Fact]
	public void VideoThatCannotOpenShowsPlayErrorAndAfterHomeNextPlayGetsRecommendations() {
		WaitCard("Menu/VideoList/Item0");
		// With the server stopped the video cannot open, so the player shows in the ERROR state
		// with an info message and no PlayPause.
		server.Stop();
		Run("look Menu/VideoList/Item0/Play", "tap", "look");
		Assert.True(WaitUntil(() => Shown("Player") && Video.GetCurrentState() == State.ERROR, 5));
		Assert.True(WaitUntil(() => Shown("HUD/HUDCanvas/Info") && TextAt("HUD/HUDCanvas/Info/Text").StartsWith("Sorry, your phone cannot play this video format yet."), 1));
		Assert.False(Shown(Controls + "PlayPause"));

		// A new server on the same port makes later requests succeed, and finally stops it
		// whatever the outcome.
		ApiServer again = ApiServer.Start(server.Port, null);
		try {
			TapControl("Home");
			Assert.True(WaitUntil(() => Shown("Menu") && !Shown("Player"), 3));
			Assert.Null(Playing);
			PlayCard("Menu/VideoList/Item1");
			// The error message clears on the next play, and the recommendations for this card
			// come from /videos/105/more.
			Assert.True(WaitUntil(() => !Shown("HUD/HUDCanvas/Info"), 1));
			string first = Titles(Api("/videos/105/more"))[0];
			Assert.True(WaitUntil(() => TextAt(Controls + "Recommend/List/Item0/Title") == first, 3));
		} finally {
			again.Stop();
		}
	}

	[Fact]
	public void RecommendationsFillFromMoreAndPlayingOneFollowsChainThenReturnsToPlaylist() {
		PlayCard("Menu/VideoList/Item0");
		string[] more = Titles(Api("/videos/101/more"));
		const string list = Controls + "Recommend/List/";
		// Waits for the third entry to be filled before checking the first two.
		Assert.True(WaitUntil(() => TextAt(list + "Item2/Title") == more[2], 3));
		Assert.Equal(more[0], TextAt(list + "Item0/Title"));
		Assert.Equal(more[1], TextAt(list + "Item1/Title"));

		TapControl("Recommend");
		Assert.True(WaitUntil(() => Find(Controls + "Recommend/List").GetComponent<CanvasGroup>().blocksRaycasts, 1));
		Run("look " + list + "Item0", "wait 0.3", "look " + list + "Item0/Play", "tap", "look");
		WaitPlaying(more[0]);
		// From a recommended video, Next plays the first entry of that video's own /more list,
		// which is requested on the way.
		TapControl("Next");
		WaitPlaying(Titles(Api("/videos/102/more"))[0]);
		Assert.Contains("GET /videos/102/more", server.Requests);
		// Prev retraces the chain back to the playlist start, where Prev is disabled; Next then
		// continues through the playlist.
		TapControl("Prev");
		WaitPlaying(more[0]);
		TapControl("Prev");
		WaitPlaying("Sunrise over the Bay");
		Assert.False(Interactable(Controls + "Prev"));
		TapControl("Next");
		WaitPlaying("Coral Garden");

		// A video without resized thumbnails still joins its card, which plays it.
		SceneVideoItemRecommend card = Find(list + "Item3").GetComponent<SceneVideoItemRecommend>();
		// A category 3 video with thumbnail_resized set to null, placed into card Item3 by hand.
		VideoInfo bare = Api("/videos?category=3")[0].ToObject<VideoInfo>();
		bare.thumbnail_resized = null;
		card.Init(bare, Find(Controls + "Recommend/List").GetComponent<SceneVideoList>());
		card.PlayVideoClick();
		WaitPlaying(bare.title);
	}

	[Fact]
	public void ChainEnteredWithoutPlaylistOrFurtherVideosKeepsWorking() {
		// A catalogue where the first video shares no category, so /more answers with no video.
		string data = Path.Combine(dataDir, "api");
		// The changed catalogue goes into the test's own data folder so that the default catalogue
		// stays untouched.
		Directory.CreateDirectory(data);
		JObject catalogue = JObject.Parse(File.ReadAllText(Path.Combine(ApiServer.DefaultDataDir, "catalogue.json")));
		catalogue["videos"][0]["categories"] = new JArray(9);
		File.WriteAllText(Path.Combine(data, "catalogue.json"), catalogue.ToString());
		using (ApiServer alone = ApiServer.Start(0, data)) {
			// Replaces the session with one pointed at the isolated server.
			host = new HostSession(alone.Url, dataDir, "Main");
			PlaylistManager playlists = PlaylistManager.instance;
			VideoInfo first = Api("/videos")[0].ToObject<VideoInfo>();
			string more = "GET /videos/" + first.video_id + "/more";

			// Entered from a recommendation while the playlist is empty: no previous video.
			playlists.recommendList.Add(first);
			// Updating starts a /more request; the extra wait lets its empty answer arrive before
			// Prev is checked.
			playlists.UpdatePlaylistManager(first);
			Assert.True(WaitUntil(() => alone.Requests.Contains(more)));
			Run("wait 0.5");
			// HasPrevVideo is true, yet GetPrevVideo hands its callback null, which overwrites
			// prev.
			Assert.True(playlists.HasPrevVideo());
			VideoInfo prev = first;
			playlists.GetPrevVideo(first, video => prev = video);
			Assert.Null(prev);

			// The empty answer does not block the next request for more.
			playlists.GetNextVideo(first, video => { });
			Assert.True(WaitUntil(() => alone.Requests.Count(r => r == more) == 2));

			// Cleared inside the chain, the manager takes the next playlist.
			playlists.ClearPlaylistManager();
			List<VideoInfo> videos = Api("/videos").ToObject<List<VideoInfo>>();
			// After clearing, the whole list is taken as the new playlist.
			playlists.UpdatePlaylistWithList(videos);
			Assert.Equal(videos, playlists.playlist);
		}
	}
}
