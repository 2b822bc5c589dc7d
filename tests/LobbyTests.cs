/*
 * Drives the menu lobby end to end through World's Run commands (wait, click, slide, show), whose
 * returned text records each element as shown or hidden. The results are then checked against
 * NetworkTransport, NetworkManager and the lobby's static slot data. Broadcast discovery is tested
 * from both sides: a listener on port 47777 receives the game's own announcement, and OtherHost
 * announces another game so that the start panel lists and joins it. The slot tests write
 * ServerLobbyData directly to put a remote player on connection 5, then free that player with
 * NetworkServer.SimulateDisconnect. The last tests use the level slider and start button to check
 * the locked-level refusal and the load of Lab.
 */
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>The lobby: host, find and join, slots, level and start.</summary>
public class LobbyTests : World
{
    /// <summary>
    /// Path of the lobby panel that holds the slots, the start and back buttons, the level slider
    /// and the lock; each test appends an element name to it.
    /// </summary>
    const string Slots = "/Canvas/StartMenu2/";

    /// <summary>The player opens the start panel and creates a game.</summary>
    void Host() { Run("wait 0.5", "click /Canvas/Buttons/Start", "click /Canvas/StartMenu1/CreateGame", "wait 1"); }

    /// <summary>Another game on the network: a transport host of this process broadcasting "name:version".</summary>
    static void OtherHost(string data)
    {
        // Port 0 leaves the choice of port to the transport, so this host does not occupy 47777,
        // the port its broadcast is sent to.
        NetworkTransport.Init();
        var cc = new ConnectionConfig();
        cc.AddChannel(QosType.Reliable);
        int host = NetworkTransport.AddHost(new HostTopology(cc, 3), 0);
        var bytes = Encoding.Unicode.GetBytes(data);
        // Key 1000, version 1 and subversion 1 must match the credentials of the receiving side
        // for the broadcast to arrive; the first test sets the same three values with
        // SetBroadcastCredentials.
        NetworkTransport.StartBroadcastDiscovery(host, 47777, 1000, 1, 1, bytes, bytes.Length, 1000, out _);
        // The sleep gives the first broadcast time to go out before the test goes on.
        Thread.Sleep(100);
    }

    [Fact]
    public void CreateGame_broadcasts_name_and_version_and_hosts_in_the_first_slot()
    {
        var cc = new ConnectionConfig();
        cc.AddChannel(QosType.Reliable);
        // The test listens on 47777 itself, so it receives the announcement that creating a game
        // starts.
        int listener = NetworkTransport.AddHost(new HostTopology(cc, 3), 47777);
        NetworkTransport.SetBroadcastCredentials(listener, 1000, 1, 1, out _);
        Host();
        Thread.Sleep(100);
        var buffer = new byte[1024];
        // The first event on the listener must be the broadcast; its payload is fetched separately
        // and decoded as UTF-16, giving the default name and the game version joined by a colon.
        Assert.Equal(NetworkEventType.BroadcastEvent, NetworkTransport.ReceiveFromHost(listener, out _, out _, buffer, 1024, out _, out _));
        NetworkTransport.GetBroadcastConnectionMessage(listener, buffer, 1024, out int size, out _);
        Assert.Equal("No Name:1.2.0", Encoding.Unicode.GetString(buffer, 0, size));
        // The lobby player spawned by hosting belongs to this process.
        Assert.True(Game.Find("/LobbyPlayer(Clone)").GetComponent<LobbyPlayer>().isLocalPlayer);
        // The host takes slot 1 as Commander and the computer fills slot 2 as Mercenary; carriage
        // returns are stripped so the expected text does not depend on line endings.
        Assert.Equal("Player1 shown text=\" (Commander) No Name\"\nPlayer2 shown text=\" (Mercenary) Computer\"\n",
            Run("show " + Slots + "Player1", "show " + Slots + "Player2").Replace("\r", ""));
    }

    [Fact]
    public void Found_host_is_listed_and_joined_and_GameBack_leaves()
    {
        Run("wait 0.5", "click /Canvas/Buttons/Start");
        // The start panel opened by the click hears Alice's broadcast, and the 0.6 s wait lets the
        // HostList2 entry show its name and version split at the colon.
        OtherHost("Alice:1.2.0");
        Assert.Equal("Name shown text=\"Name:Alice\"\nVersion shown text=\"Version:1.2.0\"\n",
            Run("wait 0.6", "show /Canvas/StartMenu1/HostList2/Name", "show /Canvas/StartMenu1/HostList2/Version").Replace("\r", ""));
        Run("click /Canvas/StartMenu1/JoinGame");
        // The broadcast came from this process, so joining uses the loopback address.
        Assert.Equal("127.0.0.1", NetworkManager.singleton.networkAddress);
        Assert.NotNull(NetworkManager.singleton.client);
        // A joined client does not get the start button.
        Assert.Contains("StartButton hidden", Run("show " + Slots + "StartButton"));
        // Back drops the client and closes the lobby panel.
        Run("click " + Slots + "Back", "wait 0.1");
        Assert.Null(NetworkManager.singleton.client);
        Assert.Contains("StartMenu2 hidden", Run("show /Canvas/StartMenu2"));

        NetworkDiscovery.broadCast.StopBroadcast();
        NetworkDiscovery.broadCast.StartAsClient(); // listening again without Initialize
        // A newer broadcast replaces Alice's name in playerName.
        OtherHost("Carol:1.2.0");
        Run("wait 0.1");
        Assert.Equal("Carol", NetworkDiscovery.broadCast.playerName);
    }

    [Theory]
    [InlineData(null, "JoinWin")]
    [InlineData("Bob:1.1.0", "JoinWinV")]
    public void Join_without_a_host_or_with_another_version_shows_its_window(string broadcast, string window)
    {
        Run("wait 0.5", "click /Canvas/Buttons/Start");
        if (broadcast != null) OtherHost(broadcast);
        // With no host heard, JoinGame opens JoinWin; a host announcing 1.1.0 differs from the
        // game's 1.2.0, so JoinWinV opens instead.
        Assert.Contains(window + " shown", Run("wait 0.6", "click /Canvas/StartMenu1/JoinGame", "show /Canvas/SureWin/" + window));
        // Neither refusal creates a client.
        Assert.Null(NetworkManager.singleton.client);
    }

    [Fact]
    public void Slot_change_moves_the_player_and_sets_the_role_but_not_into_a_taken_slot()
    {
        Host();
        Assert.True(DataBase.Commander);
        // Clicking slot 3 moves the host there as Mercenary; slot 1 keeps its Commander role and
        // goes back to the computer.
        Assert.Equal("Player1 shown text=\" (Commander) Computer\"\nPlayer3 shown text=\" (Mercenary) No Name\"\n",
            Run("click " + Slots + "Player3", "wait 1", "show " + Slots + "Player1", "show " + Slots + "Player3").Replace("\r", ""));
        Assert.True(DataBase.Soldier && !DataBase.Commander);

        ServerLobbyData.havePlayerServer1 = true; // someone else took the commander slot
        ServerLobbyData.connectionID3 = 5; // as a remote player on connection 5 holds slot 3
        // Slot 1 is marked as taken, so the click is refused and the host stays a soldier in slot
        // 3.
        Run("click " + Slots + "Player1", "wait 1");
        Assert.True(DataBase.Soldier);
        Assert.Contains("(Mercenary) No Name", Run("show " + Slots + "Player3"));
        NetworkServer.SimulateDisconnect(5); // the refused player keeps its slot, so leaving frees it
        Assert.False(ServerLobbyData.havePlayerServer3);
    }

    [Theory]
    [InlineData(0, " (Mercenary) Computer")]
    [InlineData(1, " (雇佣兵) 电脑")]
    public void A_disconnected_players_slot_is_the_computer_again(int language, string name)
    {
        // Language index 1 gives the computer's slot name in the other language, as the inline
        // data shows.
        DataBase.dataBaseScript.language = language;
        Host();
        // a remote player (connection 5) holds slot 2
        ServerLobbyData.havePlayerServer2 = true;
        ServerLobbyData.connectionID2 = 5;
        ServerLobbyData.playerNameServer2 = " (Mercenary) Bob";
        Assert.Contains("Bob", Run("wait 1", "show " + Slots + "Player2"));
        // Because connectionID2 is 5, disconnecting connection 5 frees slot 2 and puts the
        // computer's name back in it.
        NetworkServer.SimulateDisconnect(5);
        Assert.Contains("text=\"" + name + "\"", Run("wait 1", "show " + Slots + "Player2"));
        Assert.False(ServerLobbyData.havePlayerServer2);
    }

    [Fact]
    public void Start_above_the_unlocked_level_is_refused()
    {
        Host();
        // Level 3 is above what the starting data unlocks, so sliding to it shows the lock.
        Assert.Contains("Lock shown", Run("slide " + Slots + "MutantLvl 3", "show " + Slots + "Lock"));
        // The start is refused with StartFailed and the scene stays Menu, yet level 3 is still
        // stored as the current level.
        Assert.Contains("StartFailed shown", Run("click " + Slots + "StartButton", "wait 1", "show /Canvas/SureWin/StartFailed"));
        Assert.Equal("Menu", Engine.ActiveScene);
        Assert.Equal(3, DataBase.dataBaseScript.mutantLvlCurrent);
    }

    [Fact]
    public void Start_at_an_unlocked_level_shows_loading_and_loads_Lab_with_the_game_player()
    {
        Host();
        // Sliding back to 1 after 3 checks that choosing an unlocked level again clears the lock.
        Run("slide " + Slots + "MutantLvl 3", "slide " + Slots + "MutantLvl 1", "click " + Slots + "StartButton");
        bool loading = false;
        // At most 10 frames are stepped while the scene is still Menu; because of the |=, one
        // frame with Loading active is enough.
        for (int i = 0; i < 10 && Engine.ActiveScene == "Menu"; i++)
        {
            loading |= Game.Find("/Canvas/Loading").activeSelf;
            Engine.Frame();
        }
        Assert.True(loading);
        Assert.Equal("Lab", Engine.ActiveScene);
        Run("wait 0.1");
        // The game player spawned in Lab is local. Since the host holds the commander slot, no
        // computer commander is set.
        Assert.True(Game.Find("/GamePlayer(Clone)").GetComponent<NetworkIdentity>().isLocalPlayer);
        Assert.False(LobbyManager.s_Singleton.aiCommander);
    }

    [Fact]
    public void LoadLevel_on_the_loading_screen_loads_Lab()
    {
        // Called directly, without the lobby, ShowLoadingUI still reaches Lab within 0.1 s.
        StartMenu.startMenuScript.ShowLoadingUI();
        Run("wait 0.1");
        Assert.Equal("Lab", Engine.ActiveScene);
    }
}
