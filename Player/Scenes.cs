// The host's registry: each scene and prefab with the app's own components and their editor-set values.
using System;
using System.Linq;
using System.Reflection;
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
            // Fields the code sets at run time and tests for null: the editor leaves them empty.
            EngineHost.NoFill.UnionWith(new[] { "DownSceneController.DownSceneItem", "LightMainController.EditMode", "LightColorController.SelectLight", "LightBase.LightGO",
                "MainController.ShowPanel", "MenuController.ShowScene", "CutAreaMask.OriginalTexture", "CutAreaMask.ResultTexture", "CutImageMask.OriginalTexture", "FaceController.CutTexture", "DragPoint.ImageMask" });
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
                Wiring.Add(scenes.Tabs, "TabValueChange", scenes, "Tabs_ValueChange");
                Choice(go, "ExtraList", scenes, "SortChange", "New", "Popularity", "Area");
                foreach (var list in new[] { "StateList", "HXStateList", "HouseStateList" }) Choice(go, list, scenes, "LoadStateChange", "AllScene", "DownLoad", "Favorites");
                Choice(go, "SpaceType0List", scenes, "SpaceTypeChange", "0-");
                Choice(go, "SpaceStyleList", scenes, "SpaceStyleChange", "all");
                Choice(go, "HuXingList", scenes, "SpaceTypeChange", "all");
                Choice(go, "HXStyleList", scenes, "SpaceStyleChange", "all");
                Choice(go, "CityList", scenes, "City_ValueChange", "all");
                Wiring.Add(On<InputField>(go, "SelectTextBox"), "onEndEdit", scenes, "SelectScene");
            });
            Prefab("MIVETRO/PointBase", go => Press(go, ""));
            Prefab("DownListCanvas", go => { Press(go, "UI/Window/Bottom/StartBtn"); Press(go, "UI/Window/Bottom/StopBtn"); });
            Prefab("DownBase", go => Press(go, "Edit/DeleteBtn"));
            Prefab("Scene/Product", go =>
            {
                var product = On<Product>(go);
                product.PPage = Pager<ProductPage>(go, "PPage");
                product.TreeViewMenu = Tree<MyTreeView>(go, product, "MenuStart", "MenuClick");
                Wiring.Add(On<Toggle>(go, "CollectionTog"), "onValueChanged", product, "Collection_ValueChange");
            });
            Prefab("Scene/Shop", go =>
            {
                var shop = On<ShopController>(go);
                shop.Page = Pager<ShopPage>(go, "Page");
                shop.TreeViewMenu = Tree<MyTreeView>(go, shop, null, "MenuClick");
                var details = On<ShopDetails>(go, "Details");
                details.Panel = Hidden(go, "Details/Panel");
                Inside(details, details.Panel);
                details.SumInputField.text = "1";
            });
            foreach (var p in new[] { "Shop/ProductMinBtn", "Shop/ColorBase" }) Prefab(p, go => Wiring.Add(On<Toggle>(go), "onValueChanged", On<UIEvent>(go), "UIToggleValueChange"));
            Prefab("Shop/ZengZhiBase", go => On<Toggle>(go));
            Prefab("VIPShopCarCanvas", go => On<VIPShopCar>(go));
            Prefab("CustomerCanvas", go => { var viewer = On<CustomerViewer>(go); (viewer.CPage = On<CustomerPage>(go, "CPage")).CViewer = viewer; });
            Prefab("Scene/Manage", go =>
            {
                var manage = On<ManageMenu>(go);
                manage.TreeViewMenu = Tree<MyTreeView>(go, manage, "MenuStart", "Menu_Click");
                manage.TreeViewMenu.MenuText = Resources.Load<TextAsset>("Manage/ManageMenu");
            });
            Prefab("Scene/User", go =>
            {
                On<UserInformationController>(go);
                Hidden(go, "InformationObject/ModifyPhoneNumber");
                On<Text>(go, "InformationObject/ModifyPhoneNumber/CoutryCode/Button/Text").text = "中国 86";
                Hidden(go, "InformationObject/ModifyInformation");
                foreach (var sex in new[] { "1", "0" }) On<Toggle>(go, "InformationObject/ModifyInformation/Sex/" + sex).group = On<ToggleGroup>(go, "InformationObject/ModifyInformation/Sex");
            });
            Prefab("Scene/VR", go => On<UserVRPage>(go));
            Prefab("UserVR/Panoramic", go => On<UserVRController>(go).Panoramic = go);
            Prefab("Manage/Plan", go => { On<PlanProgramList>(go).PList = Pager<PlanPage>(go, "PList"); OrderForm(On<ManageOrderController>(go)); });
            Prefab("Manage/OrderManage", go =>
            {
                var orders = On<ManageOrderAdmin>(go);
                orders.OPage = Pager<OrderPage>(go, "OPage");
                orders.OrderInformation = Hidden(go, "OrderInformation");
                Wiring.Add(On<InputField>(go, "SelectInput"), "onEndEdit", orders, "Select");
            });
            Prefab("Manage/JSQPanel", go => Choice(go, "Type", On<JSQController>(go), "Type_ValueChange", "FloorBtn", "WallBtn"));
            Prefab("SceneView", go =>
            {
                var viewer = On<SceneViewer>(go);
                viewer.SPage = Pager<ScenePageView>(go, "SPage");
                viewer.FilterPanel = (RectTransform)Hidden(go, "FilterPanel").transform;
                viewer.FilterBlocker = Hidden(go, "FilterBlocker");
                RectTransform list(string name) => (RectTransform)At(go, "FilterPanel/" + name).transform;
                (viewer.SpaceType0List, viewer.SpaceStyleList, viewer.SpaceType1List, viewer.StateList) = (list("SpaceType0List"), list("SpaceStyleList"), list("SpaceType1List"), list("StateList"));
                foreach (var (group, names, handler) in new[] { ("StateList", "AllScene DownLoad Favorites", "LoadStateChange"), ("SortList", "New Popularity Area", "SortChange") })
                    foreach (var name in names.Split(' '))
                    {
                        var tog = On<Toggle>(go, "FilterPanel/" + group + "/" + name);
                        tog.group = On<ToggleGroup>(go, "FilterPanel/" + group);
                        tog.interactable = !(tog.isOn = name is "AllScene" or "New");
                        Wiring.Add(tog, "onValueChanged", viewer, handler);
                    }
                Wiring.Add(viewer.SelectTextBox = On<InputField>(go, "SelectTextBox"), "onEndEdit", viewer, "SelectScene");
            });
            Prefab("ProductViewerCanvas", go =>
            {
                var viewer = On<ProductViewer>(go);
                viewer.PList = Pager<SelectProductPage>(go, "PList");
                viewer.Menu = Tree<NavigationMenu>(go, viewer, "MenuStart", "MenuClick");
            });
            Prefab("ProductEdit", go =>
            {
                var edit = On<EditProduct>(go, "Canvas");
                edit.LightMain = On<LightMainController>(go, "Canvas/LightEditPanel");
                edit.LightEditPanel = edit.LightMain.LightEditPanel = Hidden(go, "Canvas/LightEditPanel");
                On<LightColorController>(go, "Canvas/LightEditPanel/ColorPanel");
                On<LightAdjustController>(go, "Canvas/LightEditPanel/AdjustPanel");
                edit.CutMask = On<CutAreaMask>(go, "Canvas/CutAreaMaskPanel/CutMask");
                edit.CutAreaMaskPanel = edit.CutMask.Panel = Hidden(go, "Canvas/CutAreaMaskPanel");
                edit.CutMask.AddToggle = On<Toggle>(go, "Canvas/CutAreaMaskPanel/Add");
                edit.CutMask.DeleteToggle = On<Toggle>(go, "Canvas/CutAreaMaskPanel/Delete");
                var clear = On<ClearColor>(go, "Canvas/ClearPanel");
                clear.ImageMask = edit.ClearMask = On<CutImageMask>(go, "Canvas/ClearPanel/ClearMask");
                edit.ClearPanel = edit.ClearMask.Panel = Hidden(go, "Canvas/ClearPanel");
                clear.Image = edit.ClearMask.OriginalImage = On<RawImage>(go, "Canvas/ClearPanel/OriginalImage");
                var hsv = new[] { "HSlider", "SSlider", "VSlider" }.Select(n => On<Slider>(go, "Canvas/ClearPanel/" + n)).ToArray();
                foreach (var sl in hsv) sl.maxValue = 255;
                (clear.deltaHSDR, clear.deltaSSDR, clear.deltaVSDR) = (hsv[0], hsv[1], hsv[2]);
            });
            Prefab("LightEdit/Spotlight", go => On<Light>(go).type = LightType.Spot);
            Prefab("CoutryCodeCanvas", go =>
            {
                var codes = On<CoutryCodeController>(go);
                foreach (var c in new[] { "中国 86", "中国香港 852", "中国澳门 853", "中国台湾 886" })
                {
                    var btn = On<Button>(go, "Windows/List/" + c.Split(' ')[1]);
                    On<Text>(btn.gameObject, "Text").text = c;
                    Wiring.Add(btn, "onClick", codes, "Code_Click");
                }
            });
            Prefab("FeedbackCanvas", go => On<FeedbackController>(go));
            Prefab("BlueToothPrintCanvas", go => { On<BlueToothPrintController>(go); On<InputField>(go, "NumberInputField").text = "1"; Hidden(go, "SeachWindows"); });
            Prefab("PrintListCanvas", go => On<PrintListController>(go));
            Prefab("PrintItem", go => { On<PrintItem>(go); On<InputField>(go, "NumberInputField").text = "1"; On<Toggle>(go, "Select"); });
            Prefab("ASRCanvas", go => On<ASRController>(go).Url = Settings.AsrUrl);
            Prefab("LightMode", go =>
            {
                var mode = On<ModeBase>(go);
                RectTransform button(string name) => (RectTransform)Hidden(go, name).transform;
                (mode.LeftButton, mode.RightButton, mode.BottomButton) = (button("Left"), button("Right"), button("Bottom"));
                foreach (var b in new[] { mode.LeftButton, mode.RightButton, mode.BottomButton }) b.gameObject.AddComponent<ModeChangeSize>().MB = mode;
                (mode.RotateButton = button("Rotate")).gameObject.AddComponent<ModeRotate>().MB = (RectTransform)go.transform;
                Wiring.Add(On<Button>((mode.DeleteButton = button("Delete")).gameObject), "onClick", mode, "DeleteModeBase");
            });
            Prefab("Spotlight", go => On<Light>(go).type = LightType.Spot);
            Prefab("Pointlight", go => On<Light>(go).type = LightType.Point);
            foreach (var p in new[] { "Prefabs/DIYProductBase", "Prefabs/OldSceneBase", "Prefabs/OldLightBase" })
                Prefab(p, go => { On<ImageItem>(go).Size = new Vector2(100, 100); if (p == "Prefabs/OldSceneBase") Wiring.Add(On<Button>(go), "onClick", On<ButtonClick>(go), "Button_Click"); });
            foreach (var p in new[] { "Prefabs/ProductMinBtn", "Prefabs/ProductContentBtn", "Prefabs/DIYProductXiLieBase", "PeiDeng/TypeBase" })
                Prefab(p, go => Wiring.Add(On<Toggle>(go), "onValueChanged", On<ToggleValueChange>(go), "Toggle_ValueChange"));
            foreach (var p in new[] { "ItemOrderCanvas", "VIPItemOrderCanvas" }) Prefab(p, go => OrderForm(On<ItemOrderController>(go)));
            foreach (var p in new[] { "Order/OrderProductBase", "Order/VIPOrderProductBase" })
                Prefab(p, go => { On<InputField>(go, "SumInputField").text = "1"; Hidden(go, "DeletePanel"); Wiring.Add(On<Button>(go, "DeletePanel/DeleteBtn"), "onClick", On<ButtonClick>(go, "DeletePanel/DeleteBtn"), "Button_Click"); });
        }

        static void SceneLoad()
        {
            var server = On<Server>(EngineHost.NewSceneObject("Server"));
            server.Key = Settings.UrlKey;
            server.PostKey = Settings.PostKey;
            server.UI = Hidden(server.gameObject, "UI");
            server.MessageText = On<Text>(server.UI, "MessageText");
            On<ShareSDKGameObject>(EngineHost.NewSceneObject("ShareSDK"));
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
            Hidden(go, "FreeRegistWindows");
            Hidden(go, "LoginWindows/Panel/CodeInputField");
            Hidden(go, "ChangePasswordWindows/Content/ByPhone");
            Choice(go, "LoginWindows/Panel/LoginType", login, "LoginType_Change", "Password", "Code");
            Choice(go, "ChangePasswordWindows/Type", login, "ChangeType", "ByPassWord", "ByPhone");
            foreach (var role in new[] { "1", "4", "6" }) Wiring.Add(On<Button>(go, "SelectRoleWindows/" + role), "onClick", login, "SelectRole_Click");
            On<Text>(go, "RegistWindows/CoutryCode/Text").text = "中国 86";
            foreach (var sex in new[] { "Man", "Woman" }) On<Toggle>(go, "RegistWindows/Sex/" + sex).group = On<ToggleGroup>(go, "RegistWindows/Sex");
            Plain("HeartBeat").AddComponent<HeartBeatController>();
        }

        static void SceneMain()
        {
            var go = EngineHost.NewSceneObject("Main");
            On<MainScene>(go);
            On<LoadLogo>(go);
            var start = Plain("StartCanvas");
            start.AddComponent<DownSceneController>();
            start.AddComponent<SceneFavorites>();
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
                Wiring.Add(tog, "onValueChanged", menu, "Menu_Click");
            }
            menu.ProductTog = At(go, "MenuRectTransform/List/Product");
            menu.ShopTog = At(go, "MenuRectTransform/List/Shop");
        }

        static void SceneDIY()
        {
            var go = EngineHost.NewSceneObject("DIY");
            var ui = EngineHost.NewSceneObject("WindowsUI"); // the buttons and panels, hidden for screenshots and the order form
            var main = On<MainController>(go);
            (main.BackGroud = On<RawImage>(go, "BackGroud")).texture = new Texture2D(2, 2) { name = "Default" }; // the background before a scene is chosen
            On<LoadPhotoAndCamera>(go);
            On<LoadLogo>(go).Type = LoadLogo.LogoType.DIY;
            main.WindowsUI = On<PlanController>(go, "Plan").UIWindows = ui;
            main.ButtonList = (RectTransform)At(ui, "ButtonList").transform;
            Wiring.Add(main.ButtonToggle = On<Toggle>(ui, "ButtonToggle"), "onValueChanged", main, "ShowOrHideButton");
            var adjust = On<AdjustController>(main.AdjustPanel = Hidden(ui, "AdjustPanel"));
            adjust.TabControl = Tabs(On<TabsController>(ui, "AdjustPanel/TabControl"), "Light", "Details");
            adjust.PlanDropdown = On<Dropdown>(ui, "AdjustPanel/PlanDropdown");
            adjust.IntensitySlider = On<Slider>(ui, "AdjustPanel/IntensitySlider");
            adjust.RangeSlider = On<Slider>(ui, "AdjustPanel/RangeSlider");
            adjust.OpenLight = On<Toggle>(ui, "AdjustPanel/OpenLight");
            adjust.IntensitySlider.maxValue = 8;
            adjust.RangeSlider.maxValue = 10;
            Wiring.Add(adjust.PlanDropdown, "onValueChanged", adjust, "ChangeModePlan");
            Wiring.Add(adjust.IntensitySlider, "onValueChanged", adjust, "LightChangeIntensity");
            Wiring.Add(adjust.RangeSlider, "onValueChanged", adjust, "LightChangeRange");
            Wiring.Add(adjust.OpenLight, "onValueChanged", adjust, "LightChangeState");
            Wiring.Add(adjust.OpenLight, "onValueChanged", adjust, "Switch");
            On<AdjustColorController>(main.AdjustColorPanel = Hidden(ui, "AdjustColorPanel"));
            var lishi = On<LishiController>(main.LishiWindows = At(ui, "LishiWindows"));
            lishi.LiShiPanel = (RectTransform)Hidden(ui, "LishiWindows/LiShiPanel").transform;
            lishi.ScenePanel = At(ui, "LishiWindows/LiShiPanel/ScenePanel");
            lishi.LightPanel = At(ui, "LishiWindows/LiShiPanel/LightPanel");
            (lishi.SceneButton, lishi.LightButton) = (On<Toggle>(ui, "LishiWindows/LiShiPanel/Scene"), On<Toggle>(ui, "LishiWindows/LiShiPanel/Light"));
            foreach (var tog in new[] { lishi.SceneButton, lishi.LightButton }) { tog.group = On<ToggleGroup>(ui, "LishiWindows/LiShiPanel"); Wiring.Add(tog, "onValueChanged", lishi, "ChangeType"); }
            lishi.SceneButton.isOn = true;
            var product = On<ProductController>(ui, "ProductPanel");
            product.ProductPanel = (RectTransform)Hidden(ui, "ProductPanel/Box").transform;
            RectTransform rect(string path) => (RectTransform)At(ui, "ProductPanel/Box/" + path).transform;
            (product.XiLie1Object, product.XiLie2Object) = (At(ui, "ProductPanel/Box/XiLie1Object"), Hidden(ui, "ProductPanel/Box/XiLie2Object"));
            (product.XiLie1List, product.XiLie2List, product.ProductList) = (rect("XiLie1Object/List"), rect("XiLie2Object/List"), rect("Products/List"));
            product.ProductScrollRect = On<ScrollRect>(ui, "ProductPanel/Box/Products");
            product.LightSum = On<Text>(ui, "ProductPanel/Box/LightSum");
            Wiring.Add(On<InputField>(ui, "ProductPanel/Box/SearchInputField"), "onEndEdit", product, "SelectProduct");
            var ambient = On<AmbientController>(ui, "Ambient");
            ambient.AmbientSlider = On<Slider>(ui, "Ambient/AmbientSlider");
            ambient.AmbientShow = Hidden(ui, "Ambient/AmbientShow");
            Wiring.Add(ambient.AmbientSlider, "onValueChanged", ambient, "Slider_ValueChange");
            main.ModePanel = ambient.ModePanel = product.LightPanel = (RectTransform)At(go, "ModePanel").transform;
            var order = On<OrderController>(go, "Order");
            OrderForm(order);
            order.UIWindows = (RectTransform)ui.transform;
            order.OrderWindows = (RectTransform)At(go, "Order/OrderWindows").transform;
            order.OrderUI = (RectTransform)Hidden(go, "Order/OrderUI").transform;
            order.OrderWindows.gameObject.SetActive(false);
            On<CutController>(go, "Cut").CutWindow = Hidden(go, "Cut/CutWindow");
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
                Wiring.Add(tog, "onValueChanged", tabs, "ChangeTab");
            }
            return tabs;
        }

        /// <summary>Toggles in one group under path, the first one on, each wired to the handler.</summary>
        static void Choice(GameObject go, string path, Component target, string method, params string[] names)
        {
            var group = On<ToggleGroup>(go, path);
            foreach (var n in names)
            {
                var tog = On<Toggle>(go, path + "/" + n);
                tog.isOn = n == names[0];
                tog.group = group;
                Wiring.Add(tog, "onValueChanged", target, method);
            }
        }

        /// <summary>A tree menu under TreeViewMenu whose start and click events reach the screen's handlers.</summary>
        static T Tree<T>(GameObject go, Component screen, string start, string click) where T : TreeMenu<T>
        {
            var tree = On<T>(go, "TreeViewMenu");
            if (start != null) Wiring.Add(tree, "OnMenuStart", screen, start);
            Wiring.Add(tree, "OnMenuClick", screen, click);
            return tree;
        }

        /// <summary>Puts the component's unset references inside its window, as the prefab nests them.</summary>
        static void Inside(Component c, GameObject window)
        {
            foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (f.GetValue(c) == null && (f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType)))
                {
                    var child = At(window, f.Name);
                    f.SetValue(c, f.FieldType == typeof(GameObject) ? child : child.GetComponent(f.FieldType));
                }
        }

        /// <summary>An order form as it opens: other costs "0", the address editor shown and the address summary hidden.</summary>
        static void OrderForm(Component form) { On<InputField>(form.gameObject, "OrderWindows/Other/Expenses/ExpensesInputField").text = "0"; Hidden(form.gameObject, "OrderWindows/Other/Address/AddressInformation"); }

        static void Prefab(string path, Action<GameObject> build) => EngineHost.RegisterPrefab(path, build);
        /// <summary>A root whose scripts have no editor-set references, so nothing is filled in.</summary>
        static GameObject Plain(string name) { var go = EngineHost.NewSceneObject(name); go.placeholder = false; return go; }
        /// <summary>A button whose click reaches its ButtonClick relay (the code subscribes to ButtonOnClick).</summary>
        static void Press(GameObject go, string path) => Wiring.Add(On<Button>(go, path), "onClick", On<ButtonClick>(go, path), "Button_Click");
        static GameObject At(GameObject go, string path) => go.transform.Find(path).gameObject;
        static GameObject Hidden(GameObject go, string path) { var g = At(go, path); g.SetActive(false); return g; }
        /// <summary>The component T on the object at path (placeholders add it).</summary>
        static T On<T>(GameObject go, string path = "") where T : Component => (path == "" ? go : At(go, path)).GetComponent<T>();
        /// <summary>A pager whose class fills its own items (SetPageOrItems) has IsSetItemsHaveImage set, as its prefab does.</summary>
        static T Pager<T>(GameObject go, string path) where T : PageListBase { var p = On<T>(go, path); p.IsSetItemsHaveImage = true; return p; }
    }
}
