// The host's registry: each scene and prefab with the app's own components and their editor-set values.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    public static class Scenes
    {
        /// <summary>The PeiDeng menu's tabs; each opens the prefab Scene/&lt;tab&gt;.</summary>
        public static readonly string[] MenuTabs = { "PeiDeng", "Product", "Shop", "Manage", "User", "VR" };

        public static void Register()
        {
            EngineHost.RegisterResource("TextAssets/Url", new TextAsset(GlobalClass.DESEnCodePHP(Settings.ServerUrl, Settings.UrlKey)));
            EngineHost.RegisterScene("Load", SceneLoad);
            EngineHost.RegisterScene("Login", SceneLogin);
            EngineHost.RegisterScene("Main", SceneMain);
            EngineHost.RegisterScene("PeiDeng", ScenePeiDeng);
            EngineHost.RegisterScene("DIY", SceneDIY);

            Prefab("Scene/PeiDeng", go =>
            {
                var scenes = On<PeiDengController>(go);
                scenes.SPage = Pager<ScenePage>(go, "SPage");
                scenes.Tabs = Tabs(On<TabsController>(go, "Tabs"), "Scene", "HuXing", "House");
                scenes.Tabs.TabValueChange.AddListener(scenes.Tabs_ValueChange);
            });
            Prefab("Scene/Product", go => On<Product>(go).PPage = Pager<ProductPage>(go, "PPage"));
            Prefab("Scene/Shop", go => { On<ShopController>(go).Page = Pager<ShopPage>(go, "Page"); On<ShopDetails>(go, "Details"); });
            Prefab("Scene/Manage", go => On<ManageMenu>(go));
            Prefab("Scene/User", go => On<UserInformationController>(go));
            Prefab("Scene/VR", go => On<UserVRPage>(go));
            Prefab("Manage/Plan", go => { On<PlanProgramList>(go).PList = Pager<PlanPage>(go, "PList"); On<ManageOrderController>(go); });
            Prefab("Manage/OrderManage", go => On<ManageOrderAdmin>(go).OPage = Pager<OrderPage>(go, "OPage"));
            Prefab("Manage/JSQPanel", go => On<JSQController>(go));
            Prefab("SceneView", go => On<SceneViewer>(go).SPage = Pager<ScenePageView>(go, "SPage"));
            Prefab("ProductViewerCanvas", go => On<ProductViewer>(go).PList = Pager<SelectProductPage>(go, "PList"));
            Prefab("ProductEdit", go =>
            {
                var edit = On<EditProduct>(go, "Canvas");
                edit.LightMain = On<LightMainController>(go, "Canvas/LightEditPanel");
                edit.LightEditPanel = edit.LightMain.gameObject;
                On<LightColorController>(go, "Canvas/LightEditPanel/ColorPanel");
                On<LightAdjustController>(go, "Canvas/LightEditPanel/AdjustPanel");
            });
            Prefab("FeedbackCanvas", go => On<FeedbackController>(go));
            Prefab("PrintListCanvas", go => On<PrintListController>(go));
            Prefab("PrintItem", go => On<PrintItem>(go));
            Prefab("ASRCanvas", go => On<ASRController>(go).Url = Settings.AsrUrl);
        }

        static void SceneLoad()
        {
            var server = On<Server>(EngineHost.NewSceneObject("Server"));
            server.Key = Settings.UrlKey;
            server.PostKey = Settings.PostKey;
            server.UI = Hidden(server.gameObject, "UI");
            server.MessageText = On<Text>(server.UI, "MessageText");
        }

        static void SceneLogin()
        {
            var go = EngineHost.NewSceneObject("Login");
            var login = On<LoginController>(go);
            var files = On<FileDownloaded>(go);
            files.LoginWindow = login.LoginWindows = At(go, "LoginWindows");
            files.DownLoadWindow = login.DownLoadWindows = At(go, "DownLoadWindows");
            files.DownLoadProgress = login.DownLoadProgress = On<ImageSlider>(go, "DownLoadWindows/Progress");
            On<LoadTextAnim>(go, "DownLoadWindows/Message");
            On<AppUpdate>(go).FaceLoginBtn = At(go, "LoginWindows/Panel/FaceLoginBtn");
            On<VersionText>(go, "LoginWindows/Version");
            On<HeartBeatController>(EngineHost.NewSceneObject("HeartBeat"));
        }

        static void SceneMain()
        {
            var go = EngineHost.NewSceneObject("Main");
            On<MainScene>(go);
            On<LoadLogo>(go);
            var start = EngineHost.NewSceneObject("StartCanvas");
            On<DownSceneController>(start);
            On<SceneFavorites>(start);
        }

        static void ScenePeiDeng()
        {
            var go = EngineHost.NewSceneObject("Menu");
            var menu = On<MenuController>(go);
            On<LoadLogo>(go).Type = LoadLogo.LogoType.MainMenu;
            menu.SexIconList = new[] { Sprite.Blank(), Sprite.Blank(), Sprite.Blank() };
            var group = On<ToggleGroup>(go, "MenuRectTransform/List");
            foreach (var tab in MenuTabs)
            {
                var tog = On<Toggle>(go, "MenuRectTransform/List/" + tab + "/" + tab);
                tog.group = group;
                tog.onValueChanged.AddListener(_ => menu.Menu_Click(tog));
            }
            menu.ProductTog = At(go, "MenuRectTransform/List/Product");
            menu.ShopTog = At(go, "MenuRectTransform/List/Shop");
        }

        static void SceneDIY()
        {
            var go = EngineHost.NewSceneObject("DIY");
            On<MainController>(go);
            On<LoadPhotoAndCamera>(go);
            On<LoadLogo>(go).Type = LoadLogo.LogoType.DIY;
            On<AdjustController>(Hidden(go, "AdjustPanel")).TabControl = Tabs(On<TabsController>(go, "AdjustPanel/TabControl"), "Light", "Details");
            On<AdjustColorController>(Hidden(go, "AdjustColorPanel"));
            On<LishiController>(go, "LishiWindows");
            On<ProductController>(go, "ProductPanel");
            On<AmbientController>(go, "Ambient");
            On<PlanController>(go, "Plan");
            On<OrderController>(go, "Order");
            On<CutController>(go, "Cut");
        }

        /// <summary>A tab bar: pages under Pages/, one toggle per page under Header/ (wired to ChangeTab), the first one on.</summary>
        static TabsController Tabs(TabsController tabs, params string[] pages)
        {
            var go = tabs.gameObject;
            tabs.Tabs = pages.Select(p => At(go, "Pages/" + p)).ToArray();
            tabs.Header = (RectTransform)At(go, "Header").transform;
            tabs.TabValueChange = new UnityEvent();
            var group = On<ToggleGroup>(go, "Header");
            foreach (var page in pages)
            {
                var tog = On<Toggle>(go, "Header/" + page);
                tog.isOn = page == pages[0];
                tog.group = group;
                tog.onValueChanged.AddListener(_ => tabs.ChangeTab(tog));
            }
            return tabs;
        }

        static void Prefab(string path, Action<GameObject> build) => EngineHost.RegisterPrefab(path, build);
        static GameObject At(GameObject go, string path) => go.transform.Find(path).gameObject;
        static GameObject Hidden(GameObject go, string path) { var g = At(go, path); g.SetActive(false); return g; }
        /// <summary>The component T on the object at path (placeholders add it).</summary>
        static T On<T>(GameObject go, string path = "") where T : Component => (path == "" ? go : At(go, path)).GetComponent<T>();
        /// <summary>A pager whose class fills its own items (SetPageOrItems) has IsSetItemsHaveImage set, as its prefab does.</summary>
        static T Pager<T>(GameObject go, string path) where T : PageListBase { var p = On<T>(go, path); p.IsSetItemsHaveImage = true; return p; }
    }
}
