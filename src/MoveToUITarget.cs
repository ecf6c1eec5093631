using UnityEngine;

/// <summary>
/// A picked-up coin flies to its UI target at a set speed, then is deactivated.
/// </summary>
public class MoveToUITarget : MonoBehaviour
{
    [SerializeField]
    private Transform target;
    [SerializeField]
    private float speed = 10f;
    private bool isMoving = false;

    public void MoveToTarget()
    {
        isMoving = true;
    }

    void Update()
    {
        if (!isMoving)
            return;

        transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);

        if (transform.position == target.position)
        {
            isMoving = false;
            gameObject.SetActive(false);
        }
    }
}
