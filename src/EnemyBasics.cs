/*
 * Drives an enemy's animator from its state. The Speed parameter is set to 1 or 0 from isMoving.
 * The enemy_spit clip plays while the EnemyShoot on the referenced enemy object has isVomit set,
 * and that flag is cleared once the clip nears its end. Collisions with Window-tagged colliders
 * set breakWindow on contact and clear it on separation.
 */
using UnityEngine;

public class EnemyBasics : MonoBehaviour
{
    [SerializeField] GameObject enemy;
    
    public Animator animator;
    public bool isMoving;
    public bool breakWindow;

    EnemyShoot enemyShoot;

    // Start is called before the first frame update
    void Start()
    {
        isMoving = true;
        enemyShoot = enemy.GetComponent<EnemyShoot>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isMoving)
        {
            animator.SetFloat("Speed", 1);
        }

        if (!isMoving)
        {
            animator.SetFloat("Speed", 0);
        }

        // --- Spit Animation ---
        if (enemyShoot.isVomit)
        {
            animator.Play("enemy_spit");
        }

        if (enemyShoot.isVomit)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("enemy_spit"))
            {
                // normalizedTime reaches 1 at the end of one play of the clip, so 0.99 clears the
                // flag just before the clip finishes.
                if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.99f)
                {
                    enemyShoot.isVomit = false;
                }
            }
        }

    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.gameObject.tag == "Window")
        {
            breakWindow = true;
            Debug.Log("break true");
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.collider.gameObject.tag == "Window")
        {
            breakWindow = false;
            Debug.Log("break false");
        }
    }

}
