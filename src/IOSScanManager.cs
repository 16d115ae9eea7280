using UnityEngine;

/// <summary>
/// The iOS sensor scan. MenuControl keeps a reference to it (iosScan); this build is not iOS, so
/// nothing calls it.
/// </summary>
public class IOSScanManager : MonoBehaviour
{
}
