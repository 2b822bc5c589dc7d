/*
 * Declares an empty component with no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Net.Sockets;
using UnityEngine.Networking.Match;


public class HostDetect : MonoBehaviour
{
}
