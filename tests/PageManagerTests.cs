/*
 * Builds a two-page scene with PageManager and checks when it calls Show and Hide in each mode.
 * FadingPage counts these calls and reports OnShowed or OnHided only after 0.2 seconds, so a test
 * must run frames before the manager sees a transition end. Build creates the scene and runs half
 * a second, which leaves the start page A shown.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// PageManager with pages written as its callers write them: show and hide take a while and then
/// report through OnShowed and OnHided.
/// </summary>
public class PageManagerTests {
	/// <summary>
	/// Show activates the object before its delayed report; Hide does not deactivate it.
	/// </summary>
	public class FadingPage : ScenePageBase {
		public int shows, hides;

		public override void Show(params object[] data) {
			shows++;
			gameObject.SetActive(true);
			StartCoroutine(Finish(true));
		}

		public override void Hide() {
			hides++;
			StartCoroutine(Finish(false));
		}

		IEnumerator Finish(bool show) {
			yield return new WaitForSeconds(0.2f);
			if (show) {
				OnShowed();
			}
			else {
				OnHided();
			}
		}
	}

	PageManager manager;
	FadingPage a, b;

	public PageManagerTests() {
		// Clears engine state left by any earlier test.
		EngineHost.Reset();
	}

	void Build(PageManagerMode mode) {
		EngineHost.BuildScene(() => {
			GameObject root = new GameObject("Pages");
			manager = root.AddComponent<PageManager>();
			a = Frames.Make("A", root.transform, typeof(FadingPage)).GetComponent<FadingPage>();
			b = Frames.Make("B", root.transform, typeof(FadingPage)).GetComponent<FadingPage>();
			manager.pages = new ScenePageBase[] { a, b };
			manager.mode = mode;
			manager.startPage = "A";
		});
		Frames.Run(0.5f);
	}

	[Fact]
	public void UnresponsiveShowsNextPageOnlyAfterCurrentOneHid() {
		Build(PageManagerMode.Unresponsive);
		Assert.Equal("A", manager.currentPage);

		// Unresponsive mode hides A first; B's Show waits until A reports OnHided.
		manager.ShowPage("B");
		Assert.Equal(1, a.hides);
		Assert.Equal(0, b.shows);
		Frames.Run(0.5f);
		Assert.Equal(1, b.shows);
		Assert.Equal("B", manager.currentPage);

		// Closing leaves no current page and does not show B again.
		manager.CloseCurrentPage();
		Frames.Run(0.5f);
		Assert.Equal(1, b.hides);
		Assert.Equal(1, b.shows);
		Assert.Null(manager.currentPage);

		manager.ShowPage("A");
		Assert.Equal(2, a.shows);
	}

	[Fact]
	public void ResponsiveShowsAtOnceAndClosesModalPageByName() {
		Build(PageManagerMode.Responsive);
		Assert.Equal("A", manager.currentPage);

		// Responsive mode shows B at once and leaves A unhidden.
		manager.ShowPage("B");
		Assert.Equal(1, b.shows);
		Assert.Equal(0, a.hides);
		Frames.Run(0.5f);
		Assert.Equal("B", manager.currentPage);

		// Closing a modal page by name hides only that page.
		manager.CloseModalPage("B");
		Assert.Equal(1, b.hides);
		Assert.Equal(0, a.hides);

		StringWriter log = new StringWriter();
		TextWriter stdout = Console.Out;
		// Console output is captured so the not-found messages can be counted, and restored in
		// finally.
		Console.SetOut(log);
		try {
			manager.CloseModalPage("C");
			manager.ShowPage("C");
		}
		finally {
			Console.SetOut(stdout);
		}
		// Each call with the unknown name logs the message once.
		Assert.Equal(2, log.ToString().Split("Page Not Found: C").Length - 1);
	}

	[Fact]
	public void GetManagerFindsTheManagerOfAReloadedScene() {
		string id = System.Guid.NewGuid().ToString();
		EngineHost.RegisterScene("Pages", () => {
			manager = new GameObject("Pages").AddComponent<PageManager>();
			manager.ID = id;
		});
		EngineHost.LoadScene("Pages");
		// Loaded twice, so manager holds the second instance; GetManager must return it for the
		// shared ID.
		EngineHost.LoadScene("Pages");
		Assert.Same(manager, PageManager.GetManager(id));
	}
}
