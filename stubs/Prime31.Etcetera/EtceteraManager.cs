// Stand-in for the Prime31 Etcetera plugin for iOS (EtceteraManager): only the component the iOS popup manager adds.
using UnityEngine;

public class EtceteraManager : MonoBehaviour
{
}
