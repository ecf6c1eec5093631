using UnityEngine;

/// <summary>
/// The player's arrow. Its movement is driven elsewhere; pickups read its position.
/// </summary>
public class ArrowController : MonoBehaviour
{
    public static ArrowController Instance;

    private void Awake()
    {
        Instance = this;
    }
}
