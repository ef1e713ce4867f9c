/*
 * Tests single components in scenes built in process without a server. Each test gets a reset
 * engine host and English as the system language, so it starts empty. BuildGazeRig adds the
 * camera, the event system with the gaze input module and the HUD reticle that gaze tests need.
 * Time moves by Frames.Run and EngineHost.Step, and the gaze by EngineHost.GazeTarget.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs that need no server: gaze, HUD, animation keys, fades, constants, localization and tweens.
/// </summary>
public class WidgetJobsTests {
	/// <summary>
	/// xUnit creates a new instance for each test, so this reset runs before every test.
	/// </summary>
	public WidgetJobsTests() {
		EngineHost.Reset();
		Application.systemLanguage = SystemLanguage.English;
	}

	/// <summary>
	/// Camera, event system with the gaze module, and the HUD with its reticle.
	/// </summary>
	static void BuildGazeRig() {
		Camera camera = Frames.Make("Camera", null, typeof(Camera)).GetComponent<Camera>();
		Frames.Make("EventSystem", null, typeof(EventSystem), typeof(VRInputModule));
		GameObject hud = Frames.Make("HUD", null, typeof(Canvas));
		// The HUD canvas renders for this camera.
		hud.GetComponent<Canvas>().worldCamera = camera;
		GameObject reticle = Frames.Make("Reticle", hud.transform, typeof(Image), typeof(PlayerReticle));
		Frames.Make("Gaze", reticle.transform, typeof(PlayerReticleGaze));
	}

	[Fact]
	public void HeldGazeClicksButtonOnceAndTapClicksAtOnce() {
		Button button = null;
		EngineHost.BuildScene(() => {
			BuildGazeRig();
			GameObject go = Frames.Make("Button", null, typeof(Image), typeof(GazeActionUIButton));
			// With a triggerTime of 1 there is no click at 0.5 s and one click by 1.5 s, and
			// holding 2 s longer adds no second click.
			go.GetComponent<GazeActionUIButton>().triggerTime = 1;
			button = go.GetComponent<Button>();
		});
		int clicks = 0;
		button.onClick.AddListener(() => clicks++);

		EngineHost.GazeTarget = button.gameObject;
		Frames.Run(0.5f);
		Assert.Equal(0, clicks);
		Frames.Run(1f);
		Assert.Equal(1, clicks);
		Frames.Run(2f);
		Assert.Equal(1, clicks);

		// Looking away resets the gaze, and Step lets the new target register before the tap; the
		// tap clicks at once, and the held gaze that follows adds no click within 1.5 s.
		EngineHost.GazeTarget = null;
		Frames.Run(0.1f);
		EngineHost.GazeTarget = button.gameObject;
		EngineHost.Step();
		Frames.Tap();
		Assert.Equal(2, clicks);
		Frames.Run(1.5f);
		Assert.Equal(2, clicks);
	}

	[Fact]
	public void HudSpinnerStaysWhileAnyRequesterRemainsAndInfoTextHides() {
		HUDCanvas hud = null;
		EngineHost.BuildScene(() => {
			Frames.Make("Camera", null, typeof(Camera));
			GameObject root = Frames.Make("HUD", null, typeof(HUDCanvas));
			hud = root.GetComponent<HUDCanvas>();
			hud.loadingImage = Frames.Make("Loading", root.transform, typeof(Image));
			GameObject info = Frames.Make("Info", root.transform, typeof(CanvasGroup), typeof(HUDInfoText));
			hud.infoText = info.GetComponent<HUDInfoText>();
			hud.infoText.canvas = info.GetComponent<CanvasGroup>();
			hud.infoText.text = Frames.Make("Text", info.transform, typeof(Text)).GetComponent<Text>();
		});
		GameObject a = new GameObject("a"), b = new GameObject("b");

		// b starts twice but finishes once and a alone keeps the spinner up, so each requester
		// counts once and the spinner hides only after the last one finishes.
		hud.SetLoadingStart(a);
		hud.SetLoadingStart(b);
		hud.SetLoadingStart(b);
		hud.SetLoadingFinish(b);
		Assert.True(hud.loadingImage.activeSelf);
		hud.SetLoadingFinish(a);
		Assert.False(hud.loadingImage.activeSelf);

		// The info shows for 1 s: at 0.5 s it is fully visible, and by 2 s it is inactive.
		hud.ShowHUDInfo("hello", 1f);
		Frames.Run(0.5f);
		Assert.Equal("hello", hud.infoText.text.text);
		Assert.Equal(1f, hud.infoText.canvas.alpha, 3);
		Assert.True(hud.infoText.gameObject.activeSelf);
		Frames.Run(1.5f);
		Assert.False(hud.infoText.gameObject.activeSelf);
	}

	[Fact]
	public void AnimationTriggerPlaysOnItsKey() {
		AnimationTrigger trigger = null;
		EngineHost.BuildScene(() => {
			trigger = Frames.Make("Anim", null, typeof(AnimationTrigger)).GetComponent<AnimationTrigger>();
			trigger.triggers = new AnimTrigger[] {
				new AnimTrigger { animation = "none", key = "" },
				new AnimTrigger { animation = "jump", key = "Space" },
				new AnimTrigger { animation = "spin", key = "a" },
			};
		});
		Animation anim = trigger.GetComponent<Animation>();

		// B matches no trigger; A matches the key a and Space matches Space, and the played names
		// add up in order.
		EngineHost.KeyUp(KeyCode.B);
		EngineHost.Step();
		Assert.Empty(anim.played);
		EngineHost.KeyUp(KeyCode.A);
		EngineHost.Step();
		Assert.Equal(new[] { "spin" }, anim.played);
		EngineHost.KeyUp(KeyCode.Space);
		EngineHost.Step();
		Assert.Equal(new[] { "spin", "jump" }, anim.played);
	}

	[Fact]
	public void FadeOverlayFadesInAndCallsBack() {
		FadeOverlay overlay = null;
		EngineHost.BuildScene(() => {
			Frames.Make("Manager", null, typeof(Manager));
			overlay = Frames.Make("Overlay", null, typeof(FadeOverlay)).GetComponent<FadeOverlay>();
		});
		// One step lets Manager pick up the overlay as its own.
		EngineHost.Step();
		Assert.Same(overlay, Manager.instance.overlay);
		Image image = overlay.GetComponent<Image>();
		int done = 0;

		// At 0.25 s of a 0.5 s fade the alpha is partial and the callback has not run; by 0.75 s
		// the alpha is full and the callback has run once.
		overlay.FadeIn(0.5f, () => done++);
		Frames.Run(0.25f);
		Assert.InRange(image.color.a, 0.01f, 0.99f);
		Assert.Equal(0, done);
		Frames.Run(0.5f);
		Assert.Equal(1f, image.color.a, 3);
		Assert.Equal(1, done);
	}

	[Fact]
	public void ConstantsInspectorValuesOverrideDefaultsInAgentString() {
		// Read before the scene is built; the empty inspector version falls back to it, while
		// nameAgent replaces the agent name.
		string version = Constants.VEER_VER;
		EngineHost.BuildScene(() => {
			Constants constants = Frames.Make("Constants", null, typeof(Constants)).GetComponent<Constants>();
			constants.nameAgent = "TestAgent";
			constants.version = "";
		});
		Constants.OS = "Android 7";
		Constants.Model = "X";

		Assert.Equal("Mozilla/5.0 (Android 7; ; X) TestAgent/" + version, Constants.GetAgentString());
	}

	[Fact]
	public void LocalizationGivesEnglishTextAndFallsBackForOtherLanguages() {
		Assert.Equal("Delete", Localization.instance.GetLocalizedString("Delete", "删除"));
		Assert.Equal("fallback", Localization.instance.GetLocalizedString("NoSuchKey", "fallback"));
		// For Japanese the given fallback is returned even for a known key.
		Application.systemLanguage = SystemLanguage.Japanese;
		Assert.Equal("删除", Localization.instance.GetLocalizedString("Delete", "删除"));
	}

	[Fact]
	public void TweenBtnSizeGrowsOnHoverAndReturnsOnExit() {
		RectTransform rect = null;
		EngineHost.BuildScene(() => {
			BuildGazeRig();
			GameObject go = Frames.Make("Button", null, typeof(Image), typeof(TweenBtnSize));
			rect = (RectTransform)go.transform;
			rect.sizeDelta = new Vector2(100, 40);
			// Hovering adds the hover size: 100x40 grows to 120x50 and returns once the gaze
			// leaves.
			go.GetComponent<TweenBtnSize>().hover = new Vector2(20, 10);
		});
		EngineHost.Step();

		EngineHost.GazeTarget = rect.gameObject;
		Frames.Run(0.5f);
		Assert.Equal(new Vector2(120, 50), rect.sizeDelta);
		EngineHost.GazeTarget = null;
		Frames.Run(0.5f);
		Assert.Equal(new Vector2(100, 40), rect.sizeDelta);
	}

	[Fact]
	public void TweenPlanetOffsetMovesPlanetByOffsetAfterDelay() {
		TweenPlanetOffset planet = null;
		EngineHost.BuildScene(() => {
			planet = Frames.Make("Planet", null, typeof(RectTransform), typeof(TweenPlanetOffset)).GetComponent<TweenPlanetOffset>();
			planet.transform.position = new Vector3(10, 0, 0);
			planet.TweenOffset = new Vector3(0, 100, 0);
			planet.duration = 0.5f;
		});
		EngineHost.Step();

		// With a 1 s delay the planet is still in place at 0.8 s; after 1.8 s, past delay plus
		// duration, it is raised by 100, and the z of 2000 comes from the component, not from the
		// offset.
		planet.TweenPlanetIn(true, 1f);
		Frames.Run(0.8f);
		Assert.Equal(new Vector3(10, 0, 0), planet.transform.position);
		Frames.Run(1f);
		Assert.Equal(new Vector3(10, 100, 2000), planet.transform.position);
	}
}
