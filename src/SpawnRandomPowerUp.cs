using UnityEngine;

/// <summary>
/// A power-up box. Execute activates one of its power-ups, picked at random.
/// </summary>
public class SpawnRandomPowerUp : MonoBehaviour
{
    [SerializeField]
    private GameObject[] powerUps;

    public void Execute()
    {
        GameObject powerUp = powerUps[Random.Range(0, powerUps.Length)];
        powerUp.SetActive(true);
        Debug.Log("POWER UP: " + powerUp.name);
    }
}
