using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// The editor's scene "Menu": the DataBase that survives loads, the main menu with its panels,
/// and the lobby (start panels, discovery, lobby manager).
/// </summary>
public static partial class MenuScene
{
    static Transform canvas;
    static DataBase dataBase;
    static MainMenu mainMenu;
    static GameObject startMenu1, startMenu2;

    public static void Build()
    {
        Add<EventSystem>(Obj("EventSystem"));
        dataBase = Add<DataBase>(Obj("DataBase"));
        canvas = Obj("Canvas").transform;
        mainMenu = Add<MainMenu>(Obj("MainMenu", canvas));
        Add<AudioSource>(mainMenu.gameObject);
        BuildLobby();
        BuildPanels();
    }
}
