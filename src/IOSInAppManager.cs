using UnityEngine;

/// <summary>
/// The iOS in-app purchases. NiveauGoogle keeps a reference to it (iosInApp); this build is not
/// iOS, so nothing calls it.
/// </summary>
public class IOSInAppManager : MonoBehaviour
{
}
