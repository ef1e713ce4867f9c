// The app's two scenes, built in code as Unity would load them from the scene files.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.UI;

namespace Host
{
    /// <summary>
    /// Scene builders that wire components directly to one another through their fields. Each
    /// builder runs when the engine loads its scene.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The server used when no --server option is given.
        /// </summary>
        public const string DefaultServer = "http://127.0.0.1:5080";

        /// <summary>Registers "Splash" and "Main" with the engine.</summary>
        public static void Register(string serverUrl)
        {
            // The lambda captures serverUrl, so every load of "Main" builds against the URL given
            // at registration.
            EngineHost.RegisterScene("Splash", BuildSplash);
            EngineHost.RegisterScene("Main", () => BuildMain(serverUrl));
        }

        /// <summary>
        /// The splash names "Main" as its next scene, which must match a name registered above. Its
        /// canvas renders with the camera created here.
        /// </summary>
        public static void BuildSplash()
        {
            Camera camera = Obj(null, "Camera", typeof(Camera), typeof(GvrViewer)).GetComponent<Camera>();
            Canvas canvas = Add<Canvas>(null, "Canvas");
            canvas.worldCamera = camera;
            SplashScene splash = Obj(null, "Splash", typeof(SplashScene)).GetComponent<SplashScene>();
            splash.canvas = canvas;
            splash.scene = "Main";
            splash.waitTime = 2;
        }

        // Art shared by the main scene's builders: blank sprites named as the scripts ask for.
        static Sprite[] menuSprites, playerSprites;
        /// <summary>
        /// These are refilled at the start of every BuildMain. BuildMenu, Download, BuildPlayer and
        /// PlayPause read them, so they must be set before those builders run.
        /// </summary>
        static Sprite playSprite, pauseSprite;
        static Texture2D placeholder, userPlaceholder;

        public static void BuildMain(string serverUrl)
        {
            // Order matters: Download takes index 0 as the initial "download" sprite, and
            // BuildVRUI takes playerSprites[0] as the "more" sprite.
            menuSprites = new[] { Sprite("download"), Sprite("delete"), Sprite("stop") };
            playerSprites = new[] { Sprite("more"), Sprite("close2") };
            playSprite = Sprite("play");
            pauseSprite = Sprite("pause");
            placeholder = Texture("placeholder", 640, 360);
            userPlaceholder = Texture("userPlaceholder", 64, 64);

            // Created first: the menu's OnEnable calls reach DownloadManager.instance.
            GameObject managers = Obj(null, "Manager", typeof(Manager), typeof(DownloadManager), typeof(PlaylistManager), typeof(Constants));
            // The info server URL goes to the Manager component, which shares its GameObject with
            // the other managers.
            Manager manager = managers.GetComponent<Manager>();
            manager.infoServerUrl = serverUrl;

            // This camera is the world camera of the HUD canvas built next.
            Camera camera = Obj(null, "Camera", typeof(Camera), typeof(GvrViewer)).GetComponent<Camera>();
            Obj(null, "EventSystem", typeof(EventSystem), typeof(VRInputModule), typeof(StandaloneInputModule));
            BuildHud(camera);
            // BuildMenu returns the MoreAppUI so its itemPrefab can be set once the prefab exists.
            // The player root is stored on the manager.
            MoreAppUI more = BuildMenu();
            manager.player = BuildPlayer();
            more.itemPrefab = BuildMoreAppPrefab(Off(Obj(null, "Prefabs")).transform);
        }

        // HUD: head-locked (HUDCanvas turns its parent with the camera): reticle, spinner, info text, fade.
        static void BuildHud(Camera camera)
        {
            GameObject hud = Obj(null, "HUD");
            HUDCanvas canvas = Node(hud.transform, "HUDCanvas", typeof(Canvas), typeof(HUDCanvas)).GetComponent<HUDCanvas>();
            canvas.GetComponent<Canvas>().worldCamera = camera;
            Transform c = canvas.transform;

            // TweenScale and TweenColor are fetched rather than added, so the lines below assume
            // they are already on the reticle. On gaze the reticle grows from scale 1 to 1.5 and
            // tints from white to light blue, each over 0.2.
            canvas.reticle = Node(c, "Reticle", typeof(Image), typeof(PlayerReticle)).GetComponent<PlayerReticle>();
            TweenScale grow = canvas.reticle.GetComponent<TweenScale>();
            grow.from = Vector3.one;
            grow.to = new Vector3(1.5f, 1.5f, 1.5f);
            grow.duration = 0.2f;
            TweenColor tint = canvas.reticle.GetComponent<TweenColor>();
            tint.from = Color.white;
            tint.to = new Color(0.4f, 0.8f, 1f);
            tint.duration = 0.2f;
            // The gaze part is a child of the reticle, so it follows the reticle's transform.
            canvas.reticleGaze = Node(canvas.reticle.transform, "Gaze", typeof(PlayerReticleGaze)).GetComponent<PlayerReticleGaze>();

            canvas.loadingImage = Off(Node(c, "Loading", typeof(Image)));

            // The info text fades through its own CanvasGroup, and its label is a child named
            // "Text".
            HUDInfoText info = Node(c, "Info", typeof(CanvasGroup), typeof(HUDInfoText)).GetComponent<HUDInfoText>();
            info.canvas = info.GetComponent<CanvasGroup>();
            info.text = Label(info.transform, "Text");
            canvas.infoText = info;

            // The Image is fetched from a node whose listed type is FadeOverlay. Alpha 0 makes the
            // fade start fully transparent.
            Image fade = Node(c, "Fade", typeof(FadeOverlay)).GetComponent<Image>();
            fade.color = new Color(0, 0, 0, 0);
        }

        // The menu: sections with their lists and cards, Home/Discover/Me, planets, hot tags, more apps.
        static MoreAppUI BuildMenu()
        {
            // The menu root carries a CanvasGroup. The controller is added afterwards and given
            // the root itself as menuUiRoot.
            GameObject menu = Node(null, "Menu", typeof(CanvasGroup));
            SceneUIController ui = menu.AddComponent<SceneUIController>();
            Transform m = menu.transform;
            ui.menuUiRoot = menu;
            ui.sprites = menuSprites;
            ui.placeholder = placeholder;
            ui.userPlaceholder = userPlaceholder;

            // The section title is a child of the section image, so it moves and hides with it.
            ui.sectionImage = Add<Image>(m, "Section");
            ui.sectionTitle = Label(ui.sectionImage.transform, "Title");
            ui.BGCenter = Add<Canvas>(m, "BGCenter");
            ui.BGLeft = Add<Image>(m, "BGLeft");
            ui.BGRight = Add<Image>(m, "BGRight");

            // The pages are the sections' backdrops; the lists are shown and hidden on their own.
            ui.centerpage = Group(m, "CenterPage");
            ui.leftpage = Group(m, "LeftPage");
            ui.leftimage = Add<Image>(m, "LeftImage");
            ui.rightpage = Group(m, "RightPage");
            ui.rightimage = Add<Image>(m, "RightImage");
            // The centre list shows 6 cards and 5 page buttons from playlist 1, parsed as a
            // playlist. The two flank lists show 3 cards and 3 pages each from categories 2 and 3,
            // parsed as plain video info.
            ui.videoList = List(m, "VideoList", "/playlists/1", SceneVideoListApiType.PlayList, PlayVideoSource.Video, 6, 5, CenterCard);
            ui.videolistleft = List(m, "LeftList", "/videos?category=2", SceneVideoListApiType.Info, PlayVideoSource.Video, 3, 3, FlankCard);
            ui.videolistright = List(m, "RightList", "/videos?category=3", SceneVideoListApiType.Info, PlayVideoSource.Video, 3, 3, FlankCard);
            // Each list gets its own hidden error panel, whose Retry button calls that same list's
            // RetryButtonClick.
            foreach (SceneVideoList list in new[] { ui.videoList, ui.videolistleft, ui.videolistright })
            {
                GameObject error = Off(Node(list.transform, "Error"));
                Label(error.transform, "Text", "Loading failed");
                Btn(error.transform, "Retry", list.RetryButtonClick);
                list.errorPanel = error;
            }
            ui.NoDownloadList = Off(Label(m, "NoDownloads", "No downloaded videos"));

            // The three navigation buttons call the controller's section handlers directly.
            ui.homeButton = Btn(m, "Home", ui.HomeClicked);
            ui.discoverButton = Btn(m, "Discover", ui.DiscoveryClicked);
            ui.meButton = Btn(m, "Me", ui.MeClicked);

            // Discover: a planet per category, the highlight selector, the hot tags.
            SceneExplorationList planets = Obj(m, "Planets", typeof(SceneExplorationList)).GetComponent<SceneExplorationList>();
            planets.api = "/explorations";
            // A planet per category uid: ScenePlanet highlights it on gaze (its api is left empty),
            // SceneExplorationItemCategory opens the category when triggered.
            for (int id = 1; id <= 3; id++)
            {
                GameObject p = Obj(planets.transform, "Planet" + id, typeof(ScenePlanet), typeof(SceneExplorationItemCategory));
                p.transform.localPosition = new Vector3((id - 2) * 400, 0, 600);
                p.transform.localScale = new Vector3(100, 100, 100);
                TextMesh label = Obj(p.transform, "Name", typeof(TextMesh)).GetComponent<TextMesh>();
                ScenePlanet planet = p.GetComponent<ScenePlanet>();
                planet.textmesh = label;
                planet.textColor = Color.white;
                SceneExplorationItemCategory category = p.GetComponent<SceneExplorationItemCategory>();
                // The one TextMesh label is shared: ScenePlanet colours it through textmesh, and
                // the category holds it in its own name field.
                category.categoryId = id;
                category.name = label;
            }

            // The selector starts through Off. Its particles and a light child with
            // SphereTransform are wired to ScenePlanetSelector.
            GameObject selector = Off(Obj(m, "Selector", typeof(ParticleSystem), typeof(ScenePlanetSelector)));
            ui.selector = selector.GetComponent<ScenePlanetSelector>();
            ui.selector.particles = selector.GetComponent<ParticleSystem>();
            ui.selector.light = Obj(selector.transform, "Light", typeof(Light), typeof(SphereTransform)).GetComponent<Light>();

            // Both arrays are sized 4 to match the loop below, so tagButtons[i] and items[i] refer
            // to the same button.
            SceneExplorationItemHotTagSel tags = Off(Add<SceneExplorationItemHotTagSel>(m, "Tags"));
            tags.items = new SceneExplorationItemHotSelItem[4];
            planets.tagButtons = new SceneExplorationItemHotTag[4];
            planets.tagSel = tags;
            // Tag0 is ALL; each tag button is also its own selection item.
            for (int i = 0; i < 4; i++)
            {
                // Clicking a tag calls OnTagGaze, the same handler used for gazing it.
                Button b = Btn(tags.transform, "Tag" + i);
                SceneExplorationItemHotTag tag = b.gameObject.AddComponent<SceneExplorationItemHotTag>();
                tag.tagName = Label(b.transform, "Text");
                b.onClick.AddListener(tag.OnTagGaze);
                planets.tagButtons[i] = tag;
                tags.items[i] = b.gameObject.AddComponent<SceneExplorationItemHotSelItem>();
                tags.items[i].button = b;
            }

            // More apps: a button, and a panel whose content gets a card per app.
            MoreAppUI more = Add<MoreAppUI>(m, "MoreApps");
            // The button opens the panel through MoreAppButtonClick. Close, added last, calls
            // CloseButtonClick.
            more.moreAppButton = Btn(more.transform, "Button", more.MoreAppButtonClick);
            more.scrollRectCanvasGroup = Group(more.transform, "Panel");
            // The ScrollRect shares the Panel's GameObject and scrolls the layout's transform. The
            // cast requires that transform to be a RectTransform.
            more.scrollRect = more.scrollRectCanvasGroup.gameObject.AddComponent<ScrollRect>();
            more.layout = Add<HorizontalLayoutGroup>(more.scrollRect.transform, "Content");
            more.scrollRect.content = (RectTransform)more.layout.transform;
            Btn(more.scrollRect.transform, "Close", more.CloseButtonClick);
            return more;
        }

        // The prefab MoreAppUI clones, under the inactive "Prefabs" root.
        static MoreAppItem BuildMoreAppPrefab(Transform prefabs)
        {
            // The cover is a RawImage, so a downloaded texture can be set on it. The button text
            // is a child of the button.
            MoreAppItem item = Node(prefabs, "MoreAppItem", typeof(CanvasGroup), typeof(MoreAppItem)).GetComponent<MoreAppItem>();
            item.canvasGroup = item.GetComponent<CanvasGroup>();
            item.image = Add<RawImage>(item.transform, "Cover");
            item.title = Label(item.transform, "Title");
            item.button = Btn(item.transform, "Button", item.ButtonClick);
            item.buttonText = Label(item.button.transform, "Text");
            item.loadingIcon = Add<Image>(item.transform, "Loading").gameObject;
            return item;
        }

        /// <summary>
        /// A video list with its cards, previous/next buttons and page buttons (ScenePageButton and
        /// ScenePageSelItem on each, its number shown while gazed), swiped through its ControllerResponder.
        /// </summary>
        static SceneVideoList List(Transform parent, string name, string api, SceneVideoListApiType type, PlayVideoSource source,
            int cards, int pages, Func<Transform, int, SceneVideoItemBase> card)
        {
            // The list's own GameObject holds the Image, the list logic and the
            // ControllerResponder that handles its swipes.
            GameObject go = Node(parent, name, typeof(Image), typeof(SceneVideoList), typeof(ControllerResponder));
            SceneVideoList list = go.GetComponent<SceneVideoList>();
            list.initialApi = api;
            list.apiType = type;
            list.sourceType = source;
            // The card factory is called once per index, so each card is named Item0, Item1 and so
            // on under the list. The components it returns are not stored here.
            for (int i = 0; i < cards; i++) card(go.transform, i);

            list.prevPageButton = Btn(go.transform, "Prev", list.PrevPage);
            list.nextPageButton = Btn(go.transform, "Next", list.NextPage);
            GameObject pageRoot = Node(go.transform, "Pages", typeof(CanvasGroup), typeof(ScenePageSel));
            list.pageButtonsRoot = pageRoot.GetComponent<CanvasGroup>();
            list.pageButtons = new ScenePageButton[pages];
            ScenePageSel sel = pageRoot.GetComponent<ScenePageSel>();
            sel.items = new ScenePageSelItem[pages];
            // scenepagesel is set only when there are pages. A list with 0 pages, such as the
            // recommendations, keeps empty pageButtons and items arrays and no selector.
            if (pages > 0) list.scenepagesel = sel;
            for (int i = 0; i < pages; i++)
            {
                // Page buttons are numbered from 1. For example, i = 0 gives "Page1" with the
                // label "1".
                Button b = Btn(pageRoot.transform, "Page" + (i + 1));
                ScenePageButton page = b.gameObject.AddComponent<ScenePageButton>();
                page.pageNumber = Off(Label(b.transform, "Number", (i + 1).ToString()));
                b.onClick.AddListener(page.OnClick);
                list.pageButtons[i] = page;
                sel.items[i] = b.gameObject.AddComponent<ScenePageSelItem>();
                sel.items[i].button = b;
            }
            return list;
        }

        /// <summary>
        /// A card, which is its own gaze area (gazeBG: it grows on hover with TweenBtnSize); its
        /// parts are inside it, so looking at them keeps the card gazed.
        /// </summary>
        static T Card<T>(Transform list, int i) where T : SceneVideoItemBase
        {
            // The card is a Button built with no click action. Its gaze component is fetched by
            // the card builders below.
            Button card = Btn(list, "Item" + i, null, 0);
            // The card is 400 by 300, and TweenBtnSize uses a hover value of 20 by 20.
            Size(card, 400, 300);
            card.gameObject.AddComponent<TweenBtnSize>().hover = new Vector2(20, 20);
            card.gameObject.AddComponent<CanvasGroup>();
            // The card component is added last, after the CanvasGroup, so the builders'
            // GetComponent<CanvasGroup> finds it on the same object.
            return card.gameObject.AddComponent<T>();
        }

        static SceneVideoItemBase CenterCard(Transform list, int i)
        {
            // The centre card is the fullest: thumbnail, title, creator and avatar, description,
            // play button and download widget.
            SceneVideoItem item = Card<SceneVideoItem>(list, i);
            item.canvasGroup = item.GetComponent<CanvasGroup>();
            item.gazeBG = item.GetComponent<GazeActionUIButton>();
            Transform t = item.transform;
            item.thumbnail = Add<RawImage>(t, "Thumbnail");
            item.title = Label(t, "Title");
            item.creator = Label(t, "Creator");
            item.creatorImage = Add<RawImage>(t, "Avatar");
            item.description = Label(t, "Description");
            item.playButton = Btn(t, "Play", item.PlayVideoClick);
            Download(t);
            return item;
        }

        static SceneVideoItemBase FlankCard(Transform list, int i)
        {
            SceneVideoItemFlank item = Card<SceneVideoItemFlank>(list, i);
            item.canvasGroup = item.GetComponent<CanvasGroup>();
            item.gazeBG = item.GetComponent<GazeActionUIButton>();
            Transform t = item.transform;
            item.thumbnail = Add<RawImage>(t, "Thumbnail");
            item.infoBg = Add<Image>(t, "Info");
            // The info strip sits 72 below the card centre, and the title is placed inside it
            // rather than on the card.
            item.infoBg.transform.localPosition = new Vector3(0, -72, 0);
            item.title = Label(item.infoBg.transform, "Title");
            item.playButton = Btn(t, "Play", item.PlayVideoClick);
            Download(t);
            return item;
        }

        static SceneVideoItemBase RecommendCard(Transform list, int i)
        {
            // Recommendation cards have only a thumbnail, a title and play, with no download
            // widget.
            SceneVideoItemRecommend item = Card<SceneVideoItemRecommend>(list, i);
            item.canvasGroup = item.GetComponent<CanvasGroup>();
            item.gazeBG = item.GetComponent<GazeActionUIButton>();
            Transform t = item.transform;
            item.thumbnail = Add<RawImage>(t, "Thumbnail");
            item.title = Label(t, "Title");
            item.playButton = Btn(t, "Play", item.PlayVideoClick);
            return item;
        }

        /// <summary>
        /// A card's download widget: the button (sprite download/stop/delete; taps only, since the
        /// widget itself decides when a gaze acts), the quality panel, delete confirmation, progress.
        /// </summary>
        static void Download(Transform card)
        {
            DownloadItemUI d = Add<DownloadItemUI>(card, "Download");
            Transform t = d.transform;
            // Only the button's Image is kept. It starts on the "download" sprite, and the widget
            // changes it later.
            d.downloadButton = Btn(t, "Button", null, 0).image;
            d.downloadButton.sprite = menuSprites[0];

            d.resolutionSelectPanel = Off(Group(t, "Resolutions"));
            SceneResSelect select = d.resolutionSelectPanel.gameObject.AddComponent<SceneResSelect>();
            select.panel = d.resolutionSelectPanel;
            d.resSelect = select;
            d.resSelectText = Label(select.transform, "Text");
            // Three quality items. Each is laid out at least 120 wide, and its size label starts
            // through Off.
            select.items = new SceneResSelectItem[3];
            for (int i = 0; i < select.items.Length; i++)
            {
                // The quality's gaze events go to OnHover/OnExit, its trigger (held gaze or tap) to OnClick.
                GameObject go = Node(select.transform, "Res" + i, typeof(Image), typeof(SceneResSelectItem), typeof(LayoutElement), typeof(GazeActionGameObject));
                go.GetComponent<LayoutElement>().minWidth = 120;
                SceneResSelectItem item = go.GetComponent<SceneResSelectItem>();
                item.button = go.GetComponent<Button>();
                item.text = Label(go.transform, "Text");
                item.sizeText = Off(Label(go.transform, "Size"));
                GazeActionGameObject gaze = go.GetComponent<GazeActionGameObject>();
                gaze.onTrigger.AddListener(item.OnClick);
                gaze.onHover.AddListener(item.OnHover);
                gaze.onExit.AddListener(item.OnExit);
                select.items[i] = item;
            }
            // Cancel closes the quality choice through the widget, not through the selector.
            Btn(select.transform, "Cancel", d.ResSelectCancelClick);

            // The confirmation keeps its message and both button labels, so their text can be
            // changed. The Delete and Cancel clicks go to the widget.
            d.confirmDeletePanel = Off(Group(t, "ConfirmDelete"));
            Transform confirm = d.confirmDeletePanel.transform;
            d.deleteText = Label(confirm, "Text");
            d.deleteConfirmText = Label(Btn(confirm, "Delete", d.DeleteConfirmClick).transform, "Text");
            d.deleteCancelText = Label(Btn(confirm, "Cancel", d.DeleteCancelClick).transform, "Text");

            // The progress panel holds a bar Image and a text label and starts through Off.
            d.progressPanel = Off(Group(t, "Progress"));
            d.progressBar = Add<Image>(d.progressPanel.transform, "Bar");
            d.progressText = Label(d.progressPanel.transform, "Text");
        }

        // The player: inactive until a video plays.
        static GameObject BuildPlayer()
        {
            GameObject player = Obj(null, "Player", typeof(PlayerUIController));
            PlayerUIController ctrl = player.GetComponent<PlayerUIController>();
            // Five materials: normal, plus left and right eye for top-bottom and for left-right
            // stereo. Both spheres start on the normal material.
            ctrl.normalMaterial = Mat("Normal");
            ctrl.leftMaterial_TopBottom = Mat("LeftTopBottom");
            ctrl.rightMaterial_TopBottom = Mat("RightTopBottom");
            ctrl.leftMaterial_LeftRight = Mat("LeftLeftRight");
            ctrl.rightMaterial_LeftRight = Mat("RightLeftRight");
            ctrl.defaultVideoTexture = Texture("defaultVideo", 8, 8);
            ctrl.leftSphere = Obj(player.transform, "LeftSphere", typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshFilter>();
            ctrl.rightSphere = Obj(player.transform, "RightSphere", typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshFilter>();
            ctrl.leftSphereRenderer = ctrl.leftSphere.GetComponent<MeshRenderer>();
            ctrl.rightSphereRenderer = ctrl.rightSphere.GetComponent<MeshRenderer>();
            ctrl.leftSphereRenderer.sharedMaterial = ctrl.normalMaterial;
            ctrl.rightSphereRenderer.sharedMaterial = ctrl.normalMaterial;

            // The video component is given both sphere GameObjects as its targets.
            MediaPlayerCtrl video = Obj(player.transform, "Video", typeof(MediaPlayerCtrl)).GetComponent<MediaPlayerCtrl>();
            video.m_TargetMaterial = new[] { ctrl.leftSphere.gameObject, ctrl.rightSphere.gameObject };
            ctrl.playerCtrl = video;
            // The UIs are listed VR first, then flat. Each flags the mode it belongs to
            // (ActiveInVRMode, ActiveIn2DMode).
            ctrl.playerUI = new PlayerUI[] { BuildVRUI(player.transform, video), BuildFlatUI(player.transform, video) };
            return Off(player);
        }

        /// <summary>
        /// gaze chooses Btn for the VR panel or Plain for the touched flat UI. Either way, a click
        /// calls OnClick, and the play and pause sprites come from BuildMain.
        /// </summary>
        static PlayerPlayPauseButton PlayPause(Transform parent, bool gaze)
        {
            Button b = gaze ? Btn(parent, "PlayPause") : Plain(parent, "PlayPause");
            PlayerPlayPauseButton button = b.gameObject.AddComponent<PlayerPlayPauseButton>();
            button.playSprite = playSprite;
            button.pauseSprite = pauseSprite;
            b.onClick.AddListener(button.OnClick);
            return button;
        }

        static PlayerViewModeButton ViewMode(Transform parent, bool gaze)
        {
            Button b = gaze ? Btn(parent, "ViewMode") : Plain(parent, "ViewMode");
            PlayerViewModeButton button = b.gameObject.AddComponent<PlayerViewModeButton>();
            b.onClick.AddListener(button.OnClick);
            return button;
        }

        static PlayerVRUI BuildVRUI(Transform player, MediaPlayerCtrl video)
        {
            PlayerVRUI ui = Add<PlayerVRUI>(player, "VR");
            ui.ActiveInVRMode = true;
            ui.sprites = playerSprites;

            // The controller canvas: a panel that grows when gazed, the controls and the recommendations.
            GameObject controls = Node(ui.transform, "Controls", typeof(CanvasGroup), typeof(SphereTransform), typeof(PlayerVRControlPanel));
            controls.transform.position = new Vector3(0, -60, 250);
            ui.controllerCanvas = controls.GetComponent<CanvasGroup>();
            Transform c = controls.transform;
            PlayerVRControlPanel panel = controls.GetComponent<PlayerVRControlPanel>();
            // The background starts at alpha 0.6 to match its tween's from value. On gaze it goes
            // to alpha 1 and grows from 800 by 300 to 840 by 340, each over 0.2.
            Button bg = Btn(c, "BG", null, 0);
            Size(bg, 800, 300);
            TweenCGAlpha bgAlpha = bg.gameObject.AddComponent<TweenCGAlpha>();
            bgAlpha.from = 0.6f;
            bgAlpha.to = 1f;
            bgAlpha.duration = 0.2f;
            bg.GetComponent<CanvasGroup>().alpha = 0.6f;
            TweenSize bgSize = bg.gameObject.AddComponent<TweenSize>();
            bgSize.from = new Vector2(800, 300);
            bgSize.to = new Vector2(840, 340);
            bgSize.duration = 0.2f;
            panel.BG = bg.gameObject;
            // The settings page moves to (0, 60, 0) over 0.2. panel.page needs its transform to be
            // a RectTransform for the cast.
            TweenPos settingsPos = Add<TweenPos>(c, "Settings");
            settingsPos.to = new Vector3(0, 60, 0);
            settingsPos.duration = 0.2f;
            panel.page = (RectTransform)settingsPos.transform;

            ui.currentTitle = Label(c, "Title");
            ui.currentTime = Label(c, "Time");
            ui.durationTime = Label(c, "Duration");
            ui.buttonPlayPause = PlayPause(c, true);
            ui.buttonPrevVideo = Btn(c, "Prev", ui.PrevButtonClick);
            ui.buttonNextVideo = Btn(c, "Next", ui.NextButtonClick);
            ui.buttonReplay = Btn(c, "Replay", ui.ReplayClick);
            ui.buttonNextCancel = Btn(c, "NextCancel", ui.NextCancelClick);
            ui.nextTitleImage = Add<RawImage>(c, "NextImage");
            ui.nextInfo = Label(c, "NextInfo");
            ui.nextProgress = Bar(c, "NextProgress");

            // The seek bar is 600 by 20, reads the video component, and has a slider plus a
            // preview bar and time.
            SeekBarCtrlVR seek = Node(c, "SeekBar", typeof(Image), typeof(SeekBarCtrlVR)).GetComponent<SeekBarCtrlVR>();
            Size(seek, 600, 20);
            seek.m_srcVideo = video;
            seek.seekSlider = Add<Slider>(seek.transform, "Progress");
            seek.previewSlider = Bar(seek.transform, "Preview");
            seek.previewTime = Label(seek.transform, "PreviewTime");
            ui.seekBar = seek;

            PlayerResSelect quality = Add<PlayerResSelect>(c, "Quality");
            quality.resButton = Btn(quality.transform, "Button", quality.ResolutionButtonClick);
            quality.resText = Label(quality.resButton.transform, "Text");
            quality.items = new PlayerResSelectItem[3];
            // Each quality entry is a Button whose click calls its item's OnClick, and each item
            // starts through Off.
            for (int i = 0; i < quality.items.Length; i++)
            {
                Button b = Btn(quality.transform, "Res" + i);
                PlayerResSelectItem item = b.gameObject.AddComponent<PlayerResSelectItem>();
                item.button = b;
                item.image = b.image;
                item.text = Label(b.transform, "Text");
                b.onClick.AddListener(item.OnClick);
                quality.items[i] = Off(item);
            }
            ui.resolutionSelect = quality;

            ui.buttonViewMode = ViewMode(c, true);
            // Home and Recenter are wired to the VR UI but not stored on it.
            Btn(c, "Home", ui.HomeButtonClick);
            Btn(c, "Recenter", ui.Recenter);

            // Gazing the recommendations button fades its list in; the list is inside it, so
            // looking at a card keeps the button gazed.
            Button recommend = Btn(c, "Recommend", null, 0);
            ui.recommendVideoButton = recommend.GetComponent<GazeActionUIButton>();
            ui.recommendVideoButtonImage = Node(recommend.transform, "Icon", typeof(CanvasGroup), typeof(Image)).GetComponent<CanvasGroup>();
            // The recommendations list has an empty api, no play source, 4 recommendation cards
            // and 0 pages. The CanvasGroup added next lets it fade.
            SceneVideoList list = List(recommend.transform, "List", "", SceneVideoListApiType.Info, PlayVideoSource.None, 4, 0, RecommendCard);
            ui.recommendVideoList = list.gameObject.AddComponent<CanvasGroup>();

            // The action canvas: the more/close button shown when looking down.
            GameObject action = Node(ui.transform, "Action", typeof(CanvasGroup), typeof(SphereTransform));
            // The action canvas sits lower and nearer than the controls, at 120 below and 200
            // ahead.
            action.transform.position = new Vector3(0, -120, 200);
            ui.actionCanvas = action.GetComponent<CanvasGroup>();
            Button more = Btn(action.transform, "More");
            ui.morebutton = more.image;
            ui.morebutton.sprite = playerSprites[0];
            // The click passes the more button's own Image, so the handler can swap its sprite.
            more.onClick.AddListener(() => ui.OnMoreButtonClick(ui.morebutton));
            return ui;
        }

        // The flat (2D) player UI, touched rather than gazed: plain buttons.
        static PlayerUI BuildFlatUI(Transform player, MediaPlayerCtrl video)
        {
            // The flat UI fades through its own CanvasGroup. The seek bar reads the same video
            // component as the VR one.
            Player2DUI ui = Node(player, "Flat", typeof(CanvasGroup), typeof(Player2DUI)).GetComponent<Player2DUI>();
            ui.ActiveIn2DMode = true;
            ui.mainCanvas = ui.GetComponent<CanvasGroup>();
            Transform f = ui.transform;
            ui.currentTitle = Label(f, "Title");
            ui.currentTime = Label(f, "Time");
            ui.durationTime = Label(f, "Duration");
            ui.buttonPlayPause = PlayPause(f, false);
            ui.buttonViewMode = ViewMode(f, false);
            ui.imageLoading = Off(Node(f, "Loading", typeof(Image)));
            ui.seekBar = Node(f, "SeekBar", typeof(Slider), typeof(SeekBarCtrl)).GetComponent<SeekBarCtrl>();
            ui.seekBar.m_srcVideo = video;
            ui.nextTitle = Label(f, "NextTitle");
            ui.nextProgress = Bar(f, "NextProgress");
            // Back and Home are plain buttons, each clicking its own added component's OnClick.
            Button back = Plain(f, "Back");
            back.onClick.AddListener(back.gameObject.AddComponent<PlayerBackButton>().OnClick);
            Button home = Plain(f, "Home");
            home.onClick.AddListener(home.gameObject.AddComponent<PlayerHomeButton>().OnClick);
            return ui;
        }
    }
}
