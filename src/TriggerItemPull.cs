/*
 * Keeps this trigger on the arrow every frame and reacts to what it touches. A collectible with
 * MoveToUITarget is sent to its target and adds one currency. A power-up spawner is executed and
 * hidden. Both get a particle burst and a sound.
 */
using UnityEngine;

public class TriggerItemPull : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem particleObject;
    private AudioSource audioSource;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        transform.position = ArrowController.Instance.transform.position;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponentInParent<MoveToUITarget>())
        {
            collision.gameObject.GetComponentInParent<MoveToUITarget>().MoveToTarget();
            ScoreCurrencyManager.Instance.IncrementCurrency(1);
            particleObject.transform.position = collision.transform.position;
            // The burst points from the collided object toward the arrow, so it flies back at the
            // arrow.
            particleObject.transform.forward = ArrowController.Instance.transform.position - collision.transform.position;
            particleObject.Play();
            audioSource.Play();
        }

        // This is not an else branch, so an object with both components runs both.
        if (collision.gameObject.GetComponentInParent<SpawnRandomPowerUp>())
        {
            collision.gameObject.GetComponentInParent<SpawnRandomPowerUp>().Execute();
            particleObject.transform.position = collision.transform.position;
            particleObject.transform.forward = ArrowController.Instance.transform.position - collision.transform.position;
            particleObject.Play();
            collision.gameObject.SetActive(false);
            audioSource.Play();
        }
    }
}
