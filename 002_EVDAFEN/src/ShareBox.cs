using UnityEngine;

/// <summary>
/// The share panel of the Postgame screen (MenuPostgame.ShareBox); the scene lays it out.
/// </summary>
public class ShareBox : MonoBehaviour
{
}
