/*
 * Builds the main menu's panels under the shared canvas. Each button, slider, toggle and input
 * field is wired to a method name on MainMenu, MilitaryMenu, StoreMenu, SettingMenu, HelpMenu or
 * NameSave through persistent listeners, as the editor stores them. BuildPanels is the entry
 * point: it resets the translation lists, makes the camera, ambient sound and background, then
 * calls the section builders in a fixed order. Each caption passed to Translate lands at the same
 * index in texts and chinese, and Lanuages receives both arrays only after every section has run.
 * The statics canvas, dataBase and mainMenu must already be set when BuildPanels starts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// The main menu's own panels: name field, money bar, military (recruiting and stored weapons),
/// store, settings, help, exit; the menu buttons, the FPS counter, the background strips, the
/// rotating camera and the ambient sound. Prices and gun stats are placeholder values.
/// </summary>
public static partial class MenuScene
{
    /// <summary>The weapons as MilitaryMenu and StoreMenu switch on them, with placeholder prices (GunInfo.cost).</summary>
    static readonly (string name, float cost)[] Weapons =
        GunValues.Select(g => (g.store, g.cost)).Concat(new[] { ("Grenade", 300f), ("InGrenade", 200f) }).ToArray();

    // The texts Lanuages switches to Chinese when DataBase.language is 1.
    static List<Text> texts;
    /// <summary>
    /// Parallel to texts: entry i is the Chinese caption for texts[i]. Both lists grow only through
    /// Translate, so they always have the same count.
    /// </summary>
    static List<string> chinese;
    /// <summary>
    /// Added to the canvas object in BuildPanels. It is filled with captions at the end of
    /// BuildPanels and with help pages in BuildHelp.
    /// </summary>
    static Lanuages lanuages;

    /// <summary>
    /// Creates the two lists afresh on each call, so a new build never carries captions from an
    /// earlier one.
    /// </summary>
    static void BuildPanels()
    {
        texts = new List<Text>();
        chinese = new List<string>();
        // Lanuages exists before any section runs, but the sections only fill texts and chinese.
        // The component receives those lists as arrays near the end of this method.
        lanuages = Add<Lanuages>(canvas.gameObject);
        // A new player's starting money (the DataBase inspector value; a save file overrides it).
        dataBase.money = 20000;

        // Placed at (0, 1, -10) and tagged MainCamera, the tag Unity's Camera.main looks for.
        var camera = Obj("Main Camera", null, new Vector3(0, 1, -10));
        camera.tag = "MainCamera";
        Add<Camera>(camera);
        Add<CameraRotate>(camera);
        var ambient = Obj("AmbientSound");
        // The ambient clip lasts 60 seconds and loops.
        Add<AudioSource>(ambient, a => { a.clip = AudioClip.Create("Ambient", 60f); a.loop = true; });
        Add<AmbientSound>(ambient);
        // The AudioSource here is the one MenuScene.Build adds to the MainMenu object before
        // calling this method. Every main button calls ClickSound, which is wired in
        // BuildMainButtons.
        mainMenu.GetComponent<AudioSource>().clip = AudioClip.Create("Click", 0.2f);

        var background = Obj("Background", canvas).transform;
        // Both background masks offset to the left; only the second sets outSide.
        Add<BGmaskOffset>(Panel("Mask1", background), b => b.offsetDir = BGmaskOffset.OffsetDirection.Left);
        Add<BGmaskOffset>(Panel("Mask2", background), b => { b.offsetDir = BGmaskOffset.OffsetDirection.Left; b.outSide = true; });

        BuildName();
        // Military must be built before Store, because BuildStore stores the returned MilitaryMenu
        // in StoreMenu.militaryMenu.
        var military = BuildMilitary();
        BuildStore(military);
        BuildSettings();
        BuildHelp();
        BuildMainButtons();
        // Built after NameSave and MilitaryMenu, whose Start loads the saved settings it reads.
        var fps = Label("Fps", canvas, "0");
        // The FpsDisplay's ui field points at its own label's object.
        Add<FpsDisplay>(fps.gameObject, f => f.ui = fps.gameObject);

        // Assigned last so that every Translate made by the section builders is included. A
        // caption translated after these two lines would never reach Lanuages.
        lanuages.component = texts.ToArray();
        lanuages.textChinese = chinese.ToArray();
    }

    /// <summary>The player-name field: an InputField with "Placeholder" and "Text", ending an edit saves the name.</summary>
    static void BuildName()
    {
        var name = Panel("Name", canvas);
        var field = Add<InputField>(name);
        // The placeholder label shows "Enter a name" while the field is empty. The Text child
        // below shows what the player types.
        field.placeholder = Label("Placeholder", name.transform, "Enter a name");
        field.textComponent = Label("Text", name.transform);
        var save = Add<NameSave>(name, n => n.dataBase = dataBase);
        // Ending an edit calls NameInput on the NameSave made above; no fixed argument is given
        // here.
        field.onEndEdit.AddPersistentListener(save, "NameInput");
    }

    /// <summary>
    /// Builds the hidden Military panel and puts a MilitaryMenu on the MainMenu object. It then
    /// fills that component's fields with the rows, slider, weapon entries and popups, and returns
    /// the component for BuildStore.
    /// </summary>
    static MilitaryMenu BuildMilitary()
    {
        var panel = Panel("Military", canvas, false);
        mainMenu.military = panel;
        var p = panel.transform;
        var m = Add<MilitaryMenu>(mainMenu.gameObject);
        // The money row hangs under the canvas rather than the Military panel, so it stays visible
        // while that panel is hidden.
        m.moneyV = Row("Money", canvas, "Money", "0C", "金钱");
        m.mercenariesV = Row("Mercenaries", p, "Mercenaries", "X15", "雇佣兵");
        // Whole numbers from 1 to 20, starting at 1; each change calls AmountVC.
        m.slider = Slider("Slider", p, 1, 20, 1, m, "AmountVC");
        m.amountV = Row("Amount", p, "Amount", "1", "数量");
        m.totalV = Row("Total", p, "Total", "1500C", "总价");
        Translate(Button("Recruit", p, "Recruit", m, "Recruit"), "招募");
        Translate(Button("Ads", p, "Free money", m, "ShowAdsRemind"), "免费金钱");

        var weapons = Obj("Weapons", p).transform;
        var stored = new List<GameObject>();
        // One entry per Weapons item, in Weapons order: the ten GunValues guns, then Grenade and
        // InGrenade. This gives weaponStored[i] and weaponAmount[i] the weapon Weapons[i], twelve
        // of each.
        foreach (var w in Weapons)
        {
            var entry = Panel(w.name, weapons);
            Label("Name", entry.transform, w.name);
            Label("Amount", entry.transform, "X0");
            stored.Add(entry);
        }
        m.weaponStored = stored.ToArray();
        // A new int array, so every stored amount starts at 0, matching the "X0" labels.
        m.weaponAmount = new int[stored.Count];

        // The Sure window and each popup inside it start hidden, because Popup creates its panel
        // inactive.
        m.sure = Panel("Sure", p, false);
        var s = m.sure.transform;
        m.enough = Popup("Enough", s, "Recruit these mercenaries?", "招募这些雇佣兵吗？");
        m.sureM = Row("Amount", m.enough.transform, "Amount", "", "数量");
        m.sureT = Row("Total", m.enough.transform, "Total", "", "总价");
        // Yes calls sureYes and No calls sureNo.
        YesNo(m.enough.transform, m, "sureYes", "sureNo");
        m.notEnough = Popup("NotEnough", s, "Not enough money.", "金钱不足。");
        // The OK on NotEnough reuses sureNo, the same method as the recruit popup's No.
        Translate(Button("OK", m.notEnough.transform, "OK", m, "sureNo"), "确定");
        m.adsRemind = Popup("AdsRemind", s, "Watch an ad to earn 30000C?", "观看广告获得30000C？");
        // Yes calls ShowRewardedAd and No calls AdsUiDisable; the OK buttons on AdsSuccess and
        // AdsFailed also call AdsUiDisable.
        YesNo(m.adsRemind.transform, m, "ShowRewardedAd", "AdsUiDisable");
        m.adsSuccess = Popup("AdsSuccess", s, "You earned 30000C.", "你获得了30000C。");
        Translate(Button("OK", m.adsSuccess.transform, "OK", m, "AdsUiDisable"), "确定");
        m.adsFailed = Popup("AdsFailed", s, "The ad could not be shown. Try again later.", "广告无法播放，请稍后再试。");
        Translate(Button("OK", m.adsFailed.transform, "OK", m, "AdsUiDisable"), "确定");
        return m;
    }

    static void BuildStore(MilitaryMenu military)
    {
        var panel = Panel("Store", canvas, false);
        mainMenu.store = panel;
        var p = panel.transform;
        // StoreMenu shares the MainMenu object with MilitaryMenu and holds a reference to it.
        var store = Add<StoreMenu>(mainMenu.gameObject);
        store.militaryMenu = military;
        // Each name matches a store name in GunValues, so GunStats finds its values.
        // RailGunAssault and RailGunSniper match the store column, not the RailGun1 and RailGun2
        // match names. A name in neither column would give Array.Find's default tuple, with every
        // stat zero.
        store.ump45 = GunPrefab("UMP45");
        store.scar = GunPrefab("Scar");
        store.awm = GunPrefab("AWM");
        store.m870 = GunPrefab("M870");
        store.ak12 = GunPrefab("AK12");
        store.spas12 = GunPrefab("SPAS12");
        store.m249 = GunPrefab("M249");
        store.m82a1 = GunPrefab("M82A1");
        store.railGun1 = GunPrefab("RailGunAssault");
        store.railGun2 = GunPrefab("RailGunSniper");

        var guns = Obj("Guns", p).transform;
        // One button per Weapons item, in the same order as the Military entries.
        foreach (var w in Weapons)
        {
            var b = Button(w.name, guns, w.name);
            // A click passes the button's own GameObject to StoreMenu.Gun.
            b.onClick.AddPersistentListener(store, "Gun", b.gameObject);
            // The cost is printed as a float followed by C: 500 becomes "500C" and 18000 becomes
            // "18000C". GunInfo holds the same number and this label.
            var cost = Label("Cost", b.transform, w.cost + "C");
            Add<GunInfo>(b.gameObject, g => { g.cost = w.cost; g.costUI = cost; });
        }

        var stats = Obj("Stats", p).transform;
        // Every stat row starts with the text "---".
        store.damage = Row("Damage", stats, "Damage", "---", "伤害");
        store.fireRate = Row("FireRate", stats, "Fire rate", "---", "射击间隔");
        store.recoil = Row("Recoil", stats, "Recoil", "---", "后坐力");
        store.stun = Row("Stun", stats, "Stun", "---", "硬直");
        store.knockBack = Row("KnockBack", stats, "Knockback", "---", "击退");
        store.ammo = Row("Ammo", stats, "Ammo", "---", "弹药");
        // Whole numbers from 1 to 10, starting at 1; each change calls AmountVC on StoreMenu.
        store.slider = Slider("Slider", p, 1, 10, 1, store, "AmountVC");
        store.amount = Row("Amount", p, "Amount", "1", "数量");
        store.total = Row("Total", p, "Total", "0C", "总价");
        Translate(Button("Buy", p, "Buy", store, "Buy"), "购买");

        // Every OK button and the No button in this window call No; only Yes calls Yes.
        store.sure = Panel("Sure", p, false);
        var s = store.sure.transform;
        store.selectGun = Popup("SelectGun", s, "Select a weapon first.", "请先选择武器。");
        Translate(Button("OK", store.selectGun.transform, "OK", store, "No"), "确定");
        store.enough = Popup("Enough", s, "Buy these weapons?", "购买这些武器吗？");
        store.amountSure = Row("Amount", store.enough.transform, "Amount", "", "数量");
        store.totalSure = Row("Total", store.enough.transform, "Total", "", "总价");
        YesNo(store.enough.transform, store, "Yes", "No");
        store.notEnough = Popup("NotEnough", s, "Not enough money.", "金钱不足。");
        Translate(Button("OK", store.notEnough.transform, "OK", store, "No"), "确定");
        store.checkGun = Popup("CheckGun", s, "Purchase complete. See your weapons in Military.", "购买成功，武器可在军队中查看。");
        Translate(Button("OK", store.checkGun.transform, "OK", store, "No"), "确定");
    }

    /// <summary>A gun prefab as the store reads its stats (placeholder values); never spawned here.</summary>
    static Guns GunPrefab(string name)
    {
        // The gun object comes from Engine.CreatePrefab, and GunStats then copies that gun's
        // values into the Guns component.
        var g = Add<Guns>(Engine.CreatePrefab(name));
        GunStats(g, name);
        return g;
    }

    /// <summary>Each setting is a pair of toggles, On (index 0) and Off (index 1); SettingMenu switches them on once DataBase has loaded.</summary>
    static void BuildSettings()
    {
        var panel = Panel("Settings", canvas, false);
        mainMenu.settings = panel;
        var settings = Add<SettingMenu>(mainMenu.gameObject);
        // Three pairs, each wired to the SettingMenu method named after the setting: AutoFire,
        // Sound and ShowFps.
        settings.autoFire = TogglePair(panel.transform, "AutoFire", "Auto fire", "自动开火", settings);
        settings.sound = TogglePair(panel.transform, "Sound", "Sound", "声音", settings);
        settings.showFps = TogglePair(panel.transform, "ShowFps", "Show FPS", "显示帧数", settings);
    }

    static Toggle[] TogglePair(Transform parent, string name, string caption, string captionChinese, SettingMenu target)
    {
        var group = Panel(name, parent).transform;
        Translate(Label("Text", group, caption), captionChinese);
        // Both toggles start off and call the same method, with 0 for On and 1 for Off.
        var on = Toggle("On", group, false, target, name, 0);
        var off = Toggle("Off", group, false, target, name, 1);
        // SceneKit.Toggle names its caption child "Label" and writes the toggle's name into it, so
        // Find depends on that child name.
        Translate(on.transform.Find("Label").GetComponent<Text>(), "开");
        Translate(off.transform.Find("Label").GetComponent<Text>(), "关");
        return new[] { on, off };
    }

    /// <summary>Help pages: one open at a time (About at first, its button dark); each page scrolls an English and a Chinese content.</summary>
    static void BuildHelp()
    {
        // Unlike the other sections, HelpMenu sits on the Help panel itself, not on the MainMenu
        // object.
        var panel = Panel("Help", canvas, false);
        mainMenu.help = panel;
        var help = Add<HelpMenu>(panel);
        var buttons = Obj("Buttons", panel.transform).transform;
        var pages = Obj("Pages", panel.transform).transform;
        var scrolls = new List<ScrollRect>();
        var en = new List<GameObject>();
        var ch = new List<GameObject>();
        var content = new[]
        {
            ("About", "About", "关于", "A squad shooter and strategy game: hold the bases against the mutants.", "小队射击与策略游戏：守住基地，抵御变异体。"),
            ("MainMenu", "Main menu", "主菜单", "Start hosts or joins a game. Military recruits mercenaries, Store sells weapons, Settings holds your options.", "开始：创建或加入游戏。军队：招募雇佣兵。商店：购买武器。设置：游戏选项。"),
            ("Commander", "Commander", "指挥官", "Tap a neutral base to claim it, tap your base to build squads, then send them to bases.", "点击中立基地占领，点击己方基地建造小队，再派往各个基地。"),
            ("Mercenary", "Mercenary", "雇佣兵", "Choose a gun from your stock, move and look with touches, fire and throw grenades.", "从库存中选择武器，触摸移动与瞄准，开火并投掷手雷。"),
        };
        // For each page, the button calls the HelpMenu method whose name is the page name plus
        // "Button", for example AboutButton, passing the button's GameObject.
        foreach (var (name, caption, captionChinese, englishText, chineseText) in content)
        {
            var b = Button(name, buttons, caption);
            b.onClick.AddPersistentListener(help, name + "Button", b.gameObject);
            Translate(b, captionChinese);
            // Only the About page starts active.
            var page = Panel(name, pages, name == "About");
            var english = Label("ContentEn", page.transform, englishText);
            // Each ScrollRect starts with the English label as its content. The Chinese label is
            // hidden two lines below, and Lanuages gets scrollRect, contentEn and contentCh in
            // page order, so index i refers to the same page in all three.
            scrolls.Add(Add<ScrollRect>(page, r => r.content = english.GetComponent<RectTransform>()));
            en.Add(english.gameObject);
            ch.Add(Label("ContentCh", page.transform, chineseText).gameObject);
            ch[ch.Count - 1].SetActive(false);
            switch (name)
            {
                // About is the opening page, so its button becomes lastButton and starts dark.
                case "About": help.about = page; help.lastButton = b.gameObject; Dark(b); break;
                case "MainMenu": help.mainMenu = page; break;
                case "Commander": help.commander = page; break;
                case "Mercenary": help.mercenary = page; break;
            }
        }
        lanuages.scrollRect = scrolls.ToArray();
        lanuages.contentEn = en.ToArray();
        lanuages.contentCh = ch.ToArray();
    }

    static void BuildMainButtons()
    {
        // startMenu1 and startMenu2 come from BuildLobby, which MenuScene.Build runs before
        // BuildPanels.
        mainMenu.startMenu1 = startMenu1;
        mainMenu.startMenu2 = startMenu2;
        // The hidden Exit panel: No calls ExitBack, Yes calls Exit.
        mainMenu.exit = Panel("Exit", canvas, false);
        Translate(Label("Text", mainMenu.exit.transform, "Quit the game?"), "退出游戏？");
        Translate(Button("ExitBack", mainMenu.exit.transform, "No", mainMenu, "ExitBack"), "否");
        Translate(Button("Exit", mainMenu.exit.transform, "Yes", mainMenu, "Exit"), "是");

        var buttons = Obj("Buttons", canvas).transform;
        var names = new[] { ("Start", "开始"), ("Military", "军队"), ("Store", "商店"), ("Settings", "设置"), ("Help", "帮助") };
        foreach (var (name, captionChinese) in names)
        {
            var b = Button(name, buttons, name);
            // Each main button is tinted mid grey.
            b.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
            // The Start button calls StartMenu; every other button calls the MainMenu method with
            // its own name. Each call passes the button's GameObject.
            b.onClick.AddPersistentListener(mainMenu, name == "Start" ? "StartMenu" : name, b.gameObject);
            // A second listener, added after the first, plays the click sound.
            b.onClick.AddPersistentListener(mainMenu, "ClickSound");
            Translate(b, captionChinese);
        }
    }

    // ---- small builders ----

    /// <summary>A row a player reads: a caption ("Label") and a value ("Text", returned).</summary>
    static Text Row(string name, Transform parent, string caption, string value, string captionChinese)
    {
        // Only the caption is translated. The value label is returned so the caller can store and
        // rewrite it.
        var row = Panel(name, parent).transform;
        Translate(Label("Label", row, caption), captionChinese);
        return Label("Text", row, value);
    }

    /// <summary>A popup page under a "Sure" window, hidden, with its message in "Text".</summary>
    static GameObject Popup(string name, Transform parent, string message, string messageChinese)
    {
        var popup = Panel(name, parent, false);
        Translate(Label("Text", popup.transform, message), messageChinese);
        return popup;
    }

    /// <summary>
    /// Both buttons are wired to methods on the same target; yes and no are method names.
    /// </summary>
    static void YesNo(Transform parent, Component target, string yes, string no)
    {
        Translate(Button("Yes", parent, "Yes", target, yes), "是");
        Translate(Button("No", parent, "No", target, no), "否");
    }

    /// <summary>
    /// Appends to both lists together, which keeps them the same length. A Text translated twice
    /// gets two entries.
    /// </summary>
    static void Translate(Text text, string textChinese) { texts.Add(text); chinese.Add(textChinese); }
    /// <summary>
    /// Depends on the child named "Text" that SceneKit.Button creates.
    /// </summary>
    static void Translate(Button button, string textChinese) { Translate(button.transform.Find("Text").GetComponent<Text>(), textChinese); }
}
