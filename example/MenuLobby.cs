using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static SceneKit;

/// <summary>The lobby part of "Menu": start panels, player slots, discovery and the lobby manager.</summary>
public static partial class MenuScene
{
    static void BuildLobby()
    {
        // LobbyPlayer finds the start menu as the root object "/StartMenu".
        var menu = Add<StartMenu>(Obj("StartMenu"));
        menu.mainMenu = mainMenu;
        menu.dataBase = dataBase;

        // Before hosting or joining: create / join, and the host found on the network.
        startMenu1 = menu.startMenu1 = Panel("StartMenu1", canvas, false);
        var s1 = startMenu1.transform;
        Button("CreateGame", s1, "Create Game", menu, "CreatGame");
        Button("JoinGame", s1, "Join Game", menu, "JoinGame");
        menu.hostList1 = Panel("HostList1", s1);
        Label("Text", menu.hostList1.transform, "Searching for games...");
        menu.hostList2 = Panel("HostList2", s1, false);
        Add<HostDetect>(menu.hostList2);
        Label("Name", menu.hostList2.transform, "Name:");
        Label("Version", menu.hostList2.transform, "Version:");

        // In the lobby: the four slots, the mutant level, start and back.
        startMenu2 = menu.startMenu2 = Panel("StartMenu2", canvas, false);
        var s2 = startMenu2.transform;
        menu.player = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            var slot = Button("Player" + (i + 1), s2, i == 0 ? " (Commander) Computer" : " (Mercenary) Computer").gameObject;
            slot.GetComponent<Button>().onClick.AddPersistentListener(menu, "ChangeState", slot);
            Add<PlayerUIState>(slot, s => { s.commander = i == 0; s.human = true; });
            menu.player[i] = slot;
        }
        menu.mutantLvl = Slider("MutantLvl", s2, 1, 10, 1, menu, "LevelChange");
        menu.mutantLvlT = Label("MutantLvlText", s2, "1 LVL");
        menu.lockUI = Panel("Lock", s2, false);
        menu.startButton = Button("StartButton", s2, "Start", menu, "StartGame").gameObject;
        Button("Back", s2, "Back", menu, "GameBack");

        // Shown when the host starts the match; on a client it loads the match scene itself.
        menu.loading = Panel("Loading", canvas, false);
        Label("Text", menu.loading.transform, "Loading...");
        Add<LoadLevel>(menu.loading);

        // Popups: no game found, wrong version, level locked.
        menu.sureWin = Panel("SureWin", canvas, false);
        var sure = menu.sureWin.transform;
        menu.joinWin = Popup("JoinWin", sure, "No game found.", menu, "JoinFailed");
        menu.joinWinV = Popup("JoinWinV", sure, "The game's version differs from yours.", menu, "JoinFailedV");
        menu.startFailed = Popup("StartFailed", sure, "This level is locked.", menu, "StartFailed");

        Add<NetworkDiscovery>(Obj("NetworkDiscovery"));

        var lobby = Obj("LobbyManager");
        Add<LobbyManager>(lobby, m =>
        {
            m.lobbyPlayerPrefab = LobbyPlayerPrefab();
            m.gamePlayerPrefab = LabScene.GamePlayerPrefab();
            m.lobbyScene = "Menu";
            m.playScene = "Lab";
        });

        Add<ServerLobbyData>(Obj("ServerLobbyData"));
    }

    static GameObject Popup(string name, Transform parent, string message, StartMenu menu, string close)
    {
        var win = Panel(name, parent, false);
        Label("Text", win.transform, message);
        Button("OK", win.transform, "OK", menu, close);
        return win;
    }

    static LobbyPlayer LobbyPlayerPrefab()
    {
        var prefab = Engine.CreatePrefab("LobbyPlayer");
        Add<NetworkIdentity>(prefab);
        return Add<LobbyPlayer>(prefab);
    }
}
