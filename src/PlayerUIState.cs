/*
 * Holds three public flags, human, commander and havePlayer, with no behaviour.
 */
using UnityEngine;

public class PlayerUIState : MonoBehaviour
{
    public bool human;
    public bool commander;
    public bool havePlayer;
}
