/*
 * Drives the menu and its save data through text commands (click, key, type, toggle, slide, wait)
 * and reads each object's shown state back. It checks panels, colours, sounds, money and stock.
 * Several cases call Game.Boot to restart, so that what the screen shows afterwards must come from
 * the save file. The last case calls Save, Inital and Load directly on the data object and
 * inspects PlayerInfo.dat in the data folder.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu's jobs, driven through the example's input lines.</summary>
public class MenuTests : World
{
    /// <summary>
    /// Path prefixes for the Military, Store and Settings panels, joined to child names in the
    /// commands below.
    /// </summary>
    const string M = "/Canvas/Military/", S = "/Canvas/Store/", Set = "/Canvas/Settings/";

    /// <summary>Asserts that `show path` prints the given part (e.g. "shown text=\"20000C\"").</summary>
    void Shows(string path, string part) { Assert.Contains(part, Run("show " + path)); }

    [Fact]
    public void MainMenuOpensOnePanelAtATimeAndTheBackKeyAsksToExit()
    {
        Run("click /Canvas/Buttons/Store");
        Shows("/Canvas/Store", "shown");
        Assert.Equal(Color.white, Get<Image>("/Canvas/Buttons/Store").color);
        Assert.True(Get<AudioSource>("/Canvas/MainMenu").isPlaying);
        Run("click /Canvas/Buttons/Military");
        Shows("/Canvas/Store", "hidden");
        Shows("/Canvas/Military", "shown");
        // Once another panel opens, the Store button is expected to fall back to mid grey (0.5);
        // while its own panel was open it was white.
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), Get<Image>("/Canvas/Buttons/Store").color);
        // Clicking the open panel's own button again closes it rather than reopening it.
        Run("click /Canvas/Buttons/Military");
        Shows("/Canvas/Military", "hidden");

        Run("key Escape");
        Shows("/Canvas/Exit", "shown");
        Run("click /Canvas/Exit/ExitBack");
        Shows("/Canvas/Exit", "hidden");

        // With sound off and the music stopped, opening Help must not start the music again.
        DataBase.dataBaseScript.sound = false;
        Get<AudioSource>("/Canvas/MainMenu").Stop();
        Run("click /Canvas/Buttons/Help");
        Assert.False(Get<AudioSource>("/Canvas/MainMenu").isPlaying);
        Run("key Escape", "click /Canvas/Exit/Exit");
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void NameShowsTheStoredNameAndKeepsATypedOne()
    {
        DataBase.playerName = "";
        Game.Boot();
        Shows("/Canvas/Name/Placeholder", "text=\"No Name\"");
        // Typing an empty name after "Ann" must leave the stored name as Ann, so a blank entry
        // never clears it.
        Run("type /Canvas/Name Ann", "type /Canvas/Name ");
        Assert.Equal("Ann", DataBase.playerName);
        // Clearing the running value before rebooting proves the placeholder text comes from the
        // save.
        DataBase.playerName = "";
        Game.Boot();
        Shows("/Canvas/Name/Placeholder", "text=\"Ann\"");
    }

    [Fact]
    public void SettingPairsKeepOneOnSaveAndTakeEffect()
    {
        Run("click /Canvas/Buttons/Settings", "wait 1.2");
        // Expected defaults: autofire on, sound on, fps counter off and hidden.
        Shows(Set + "AutoFire/On", "on=True");
        Shows(Set + "Sound/On", "on=True");
        Shows(Set + "ShowFps/Off", "on=True");
        Shows("/Canvas/Fps", "hidden");
        Assert.True(Get<AudioSource>("/AmbientSound").isPlaying);

        // Toggling Sound/Off twice still leaves it on, so toggling the member that is already on
        // keeps it on. The Sound pair then shows On false and Off true, and the ambient sound
        // stops.
        Run("toggle " + Set + "Sound/Off", "toggle " + Set + "Sound/Off", "toggle " + Set + "ShowFps/On", "wait 1");
        Shows(Set + "Sound/On", "on=False");
        Shows(Set + "Sound/Off", "on=True");
        Assert.False(Get<AudioSource>("/AmbientSound").isPlaying);

        Game.Boot();
        Run("click /Canvas/Buttons/Settings", "wait 1.1");
        Shows(Set + "Sound/Off", "on=True");
        Shows(Set + "ShowFps/On", "on=True");
        // After the reboot the fps counter is expected to be shown and to read 30 or 31, matched
        // by pattern.
        Assert.Matches("Fps shown text=\"3[01]\"", Run("show /Canvas/Fps"));
    }

    [Fact]
    public void RecruitingSpendsMoneyOnlyWhenThereIsEnough()
    {
        Run("click /Canvas/Buttons/Military", "wait 0.1");
        // The figures below start from 20000 money and X15 UMP45; the Scar entry stays hidden.
        Shows("/Canvas/Money", "text=\"20000C\"");
        Shows(M + "Weapons/UMP45/Amount", "shown text=\"X15\"");
        Shows(M + "Weapons/Scar", "hidden");
        // Three recruits total 4500, i.e. 1500 each. Confirming takes money from 20000 to 15500
        // and shows X18 mercenaries.
        Run("slide " + M + "Slider 3", "click " + M + "Recruit");
        Shows(M + "Total", "text=\"4500C\"");
        Shows(M + "Sure/Enough/Amount", "shown text=\"3\"");
        Shows(M + "Sure/Enough/Total", "text=\"4500C\"");
        Run("click " + M + "Sure/Enough/Yes");
        Shows(M + "Sure", "hidden");
        Shows("/Canvas/Money", "text=\"15500C\"");
        Shows(M + "Mercenaries", "text=\"X18\"");

        // At 1500 each, twenty recruits would cost 30000, more than the 15500 left, so NotEnough
        // opens. The ad path then ends in AdsFailed, and the money is unchanged.
        Run("slide " + M + "Slider 20", "click " + M + "Recruit");
        Shows(M + "Sure/NotEnough", "shown");
        Run("click " + M + "Sure/NotEnough/OK", "click " + M + "Ads", "click " + M + "Sure/AdsRemind/Yes");
        Shows(M + "Sure/AdsFailed", "shown");
        Shows("/Canvas/Money", "text=\"15500C\"");
    }

    [Fact]
    public void AFinishedRewardedAdAdds30000AndSaves()
    {
        // The finally restores the not-ready, failed state even if a command throws.
        Advertisement.SetReadyForTest(true, ShowResult.Finished);
        try { Run("click /Canvas/Buttons/Military", "click " + M + "Ads", "click " + M + "Sure/AdsRemind/Yes"); }
        finally { Advertisement.SetReadyForTest(false, ShowResult.Failed); }
        Shows(M + "Sure/AdsSuccess", "shown");
        Shows(M + "Sure/AdsFailed", "hidden");
        Game.Boot();
        // 50000 after reboot is the 20000 start plus the 30000 reward, so the reward was saved.
        Shows("/Canvas/Money", "text=\"50000C\"");
    }

    [Fact]
    public void StoreShowsStatsAndBuysOnlyASelectedAffordableGun()
    {
        // Buy with no gun selected opens SelectGun instead of a confirmation.
        Run("click /Canvas/Buttons/Store", "wait 0.1", "click " + S + "Buy");
        Shows(S + "Guns/UMP45/Cost", "text=\"500C\"");
        Shows(S + "Sure/SelectGun", "shown");
        Run("click " + S + "Sure/SelectGun/OK", "click " + S + "Guns/M870");
        Shows(S + "Stats/Damage", "text=\"320\"");
        Shows(S + "Stats/FireRate", "text=\"0.8s\"");
        Shows(S + "Total", "text=\"1200C\"");
        // A second click on the selected gun deselects it: stats go back to "---" and the total to
        // 0C.
        Run("click " + S + "Guns/M870");
        Shows(S + "Stats/Damage", "text=\"---\"");
        Shows(S + "Total", "text=\"0C\"");
        Run("click " + S + "Guns/Grenade");
        Shows(S + "Stats/Damage", "text=\"3000\"");
        Shows(S + "Stats/Stun", "text=\"2s\"");

        // Two UMP45 at 500C total 1000, taking money from 20000 to 19000 and military stock from
        // X15 to X17. These labels are expected without the C suffix.
        Run("click " + S + "Guns/UMP45", "slide " + S + "Slider 2", "click " + S + "Buy");
        Shows(S + "Sure/Enough/Amount", "shown text=\"2\"");
        Shows(S + "Sure/Enough/Total", "text=\"1000\"");
        Run("click " + S + "Sure/Enough/Yes");
        Shows(S + "Sure/CheckGun", "shown");
        Shows("/Canvas/Money", "text=\"19000\"");
        Shows(M + "Weapons/UMP45/Amount", "text=\"X17\"");
        // RailGunSniper is expected to cost more than the 19000 left, so NotEnough shows and
        // Enough stays hidden.
        Run("click " + S + "Sure/CheckGun/OK", "click " + S + "Guns/RailGunSniper", "click " + S + "Buy");
        Shows(S + "Sure/NotEnough", "shown");
        Shows(S + "Sure/Enough", "hidden");
    }

    [Fact]
    public void HelpKeepsOnePageOpenAndLanguageOneSwitchesToChinese()
    {
        const string H = "/Canvas/Help/";
        // A second click on the button of the page already open keeps that page open.
        Run("click /Canvas/Buttons/Help", "click " + H + "Buttons/Commander", "click " + H + "Buttons/Commander");
        Shows(H + "Pages/Commander", "shown");
        Shows(H + "Pages/About", "hidden");
        // The active page button is expected dark grey (0.3) and the others light grey (0.8).
        Assert.Equal(new Color(0.3f, 0.3f, 0.3f, 1f), Get<Button>(H + "Buttons/Commander").colors.normalColor);
        Assert.Equal(new Color(0.8f, 0.8f, 0.8f, 1f), Get<Button>(H + "Buttons/About").colors.normalColor);

        // Language 1 plus a reload of the Menu scene switches labels to Chinese. The Chinese About
        // text must then also be the scroll view's content.
        DataBase.dataBaseScript.language = 1;
        SceneManager.LoadScene("Menu");
        Run("wait 0.1", "click /Canvas/Buttons/Help");
        Shows("/Canvas/Buttons/Store", "text=\"商店\"");
        Shows(H + "Pages/About/ContentEn", "hidden");
        Shows(H + "Pages/About/ContentCh", "shown");
        Assert.Equal(Game.Find(H + "Pages/About/ContentCh").transform, Get<ScrollRect>(H + "Pages/About").content);
    }

    [Fact]
    public void ASecondStartShowsWhatTheFirstLeft()
    {
        // One session: a name, two AK12, two recruits and sound off; the reboot must bring all of
        // it back.
        Run("type /Canvas/Name Ann", "wait 0.2",
            "click /Canvas/Buttons/Store", "click " + S + "Guns/AK12", "slide " + S + "Slider 2", "click " + S + "Buy", "click " + S + "Sure/Enough/Yes",
            "click /Canvas/Buttons/Military", "slide " + M + "Slider 2", "click " + M + "Recruit", "click " + M + "Sure/Enough/Yes",
            "click /Canvas/Buttons/Settings", "toggle " + Set + "Sound/Off");
        Game.Boot();
        Run("click /Canvas/Buttons/Settings", "wait 0.2");
        // 13000 is 20000 minus 3000 for two recruits at 1500 and 4000 for two AK12 (2000 each);
        // mercenaries are 15 + 2 = 17.
        Shows("/Canvas/Money", "text=\"13000C\"");
        Shows(M + "Mercenaries", "text=\"X17\"");
        Shows(M + "Weapons/AK12/Amount", "text=\"X2\"");
        Shows(Set + "Sound/Off", "on=True");
        Shows(Set + "Sound/On", "on=False");
        Shows("/Canvas/Name/Placeholder", "text=\"Ann\"");
    }

    /// <summary>
    /// A serialisable type unrelated to the save data, written into the save file below to check
    /// that Load rejects it.
    /// </summary>
    [Serializable] class Forged { public float moneyD = 1e9f; }

    [Fact]
    public void SaveAddsTempEarningsKeeps15MercenariesAndLoadRefusesOtherTypes()
    {
        var db = DataBase.dataBaseScript;
        // Save is expected to add each Temp value into its total and zero it: money 100 + 50 = 150
        // and ump45 1 + 4 = 5. Commander reads false after Inital and Load.
        db.money = 100; db.moneyTemp = 50; db.mercenaries = 3; db.mercenariesTemp = 2; db.ump45 = 1; db.ump45Temp = 4;
        DataBase.Commander = true;
        db.Save(); db.Inital(); db.Load();
        Assert.True(File.Exists(Path.Combine(dataPath, "PlayerInfo.dat"))); // inside the data folder
        Assert.Equal((150f, 0, 15, 5, false), (db.money, db.moneyTemp, db.mercenaries, db.ump45, DataBase.Commander));
        // Mercenaries 3 + 2 = 5 came back as 15, while 14 + 3 = 17 stays 17, so a sum below 15 is
        // raised to 15.
        db.mercenaries = 14; db.mercenariesTemp = 3;
        db.Save(); db.Load();
        Assert.Equal(17, db.mercenaries);

        using (var file = File.Create(Path.Combine(dataPath, "PlayerInfo.dat")))
#pragma warning disable SYSLIB0011
            new BinaryFormatter().Serialize(file, new Forged());
#pragma warning restore SYSLIB0011
        Assert.Throws<SerializationException>(() => db.Load());
    }
}
