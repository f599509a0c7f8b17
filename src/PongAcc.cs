using UnityEngine;

/// <summary>
/// Pong of the accuracy training: flies from its spawner through the zone of TraningAccuracy; a
/// hit breaks it, and one that leaves the zone unbroken is reported as a miss.
/// </summary>
public class PongAcc : MonoBehaviour
{
    [SerializeField] private float speed = 3f;

    public TraningAccuracy acc;
    public bool isCrash;

    private Animator anim;
    private Vector3 direction;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    void Start()
    {
        direction = (acc.transform.position - transform.position).normalized;
    }

    void Update()
    {
        transform.position += direction * speed * Time.deltaTime;
    }

    public void AnimCrash()
    {
        anim.SetTrigger("crash");
        // Removed once the short crash animation is over.
        Destroy(gameObject, 0.3f);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (!isCrash)
        {
            acc.Crash();
        }
    }
}
