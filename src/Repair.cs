/*
 * Tracks damage to a barrier as hitTimes2, counted up once per second while an "Enemy"-tagged
 * collider touches it. Each frame Update picks which colliders are active and which of the
 * windowrep children is visible from that count. Collision enter and exit switch the counting on
 * and off and disable or re-enable EnemyShoot on the one serialized enemy object.
 */
using UnityEngine;

public class Repair : MonoBehaviour
{
    public bool isEnemy2 = false;
    public float hitTimes2 = 0;
    PlayerCol playerCol;
    public float timer2 = 1;
    /// <summary>
    /// The one object whose EnemyShoot is toggled, whichever enemy actually touches this barrier.
    /// </summary>
    [SerializeField] GameObject enemy;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Counts 0 to 4 keep SolidCol and the BoxCollider2D on and PlayerCol off; 5 and above
        // reverse all three.
        if (hitTimes2 >= 0 && hitTimes2 <= 4)
        {
            transform.Find("SolidCol").gameObject.SetActive(true);
            transform.Find("PlayerCol").gameObject.SetActive(false);
            GetComponent<BoxCollider2D>().enabled = true;
        }
        else
        {
            transform.Find("SolidCol").gameObject.SetActive(false);
            transform.Find("PlayerCol").gameObject.SetActive(true);
            GetComponent<BoxCollider2D>().enabled = false;
        }

        // With timer2 starting at 1, about one second of contact takes hitTimes2 from 0 to 1. The
        // timer is not reset on exit, so a partial countdown carries into the next contact.
        // Because counting still runs at 5, the count can reach 6 and then stops.
        if (isEnemy2 && hitTimes2 <= 5)
        {
            timer2 -= Time.deltaTime;
        }

        // Checked whether or not an enemy is touching; it only fires after the countdown above.
        if (timer2 < 0)
        {
            hitTimes2 += 1;
            timer2 = 1;
        }

        // Count n from 0 to 4 shows only windowrep n+1, and 5 hides all five. Any other value,
        // such as 6, matches no branch and leaves the last visible state unchanged.
        if (hitTimes2 == 0)
        {
            transform.Find("windowrep1").gameObject.SetActive(true);
            transform.Find("windowrep2").gameObject.SetActive(false);
            transform.Find("windowrep3").gameObject.SetActive(false);
            transform.Find("windowrep4").gameObject.SetActive(false);
            transform.Find("windowrep5").gameObject.SetActive(false);
        }

        if (hitTimes2 == 1)
        {
            transform.Find("windowrep1").gameObject.SetActive(false);
            transform.Find("windowrep2").gameObject.SetActive(true);
            transform.Find("windowrep3").gameObject.SetActive(false);
            transform.Find("windowrep4").gameObject.SetActive(false);
            transform.Find("windowrep5").gameObject.SetActive(false);
        }

        if (hitTimes2 == 2)
        {
            transform.Find("windowrep1").gameObject.SetActive(false);
            transform.Find("windowrep2").gameObject.SetActive(false);
            transform.Find("windowrep3").gameObject.SetActive(true);
            transform.Find("windowrep4").gameObject.SetActive(false);
            transform.Find("windowrep5").gameObject.SetActive(false);
        }

        if (hitTimes2 == 3)
        {
            transform.Find("windowrep1").gameObject.SetActive(false);
            transform.Find("windowrep2").gameObject.SetActive(false);
            transform.Find("windowrep3").gameObject.SetActive(false);
            transform.Find("windowrep4").gameObject.SetActive(true);
            transform.Find("windowrep5").gameObject.SetActive(false);
        }

        if (hitTimes2 == 4)
        {
            transform.Find("windowrep1").gameObject.SetActive(false);
            transform.Find("windowrep2").gameObject.SetActive(false);
            transform.Find("windowrep3").gameObject.SetActive(false);
            transform.Find("windowrep4").gameObject.SetActive(false);
            transform.Find("windowrep5").gameObject.SetActive(true);
        }

        if (hitTimes2 == 5)
        {
            transform.Find("windowrep1").gameObject.SetActive(false);
            transform.Find("windowrep2").gameObject.SetActive(false);
            transform.Find("windowrep3").gameObject.SetActive(false);
            transform.Find("windowrep4").gameObject.SetActive(false);
            transform.Find("windowrep5").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The tag is compared directly, and EnemyShoot is disabled on the serialized enemy reference,
    /// not on the object that collided.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.gameObject.tag == "Enemy")
        {
            isEnemy2 = true;
            enemy.GetComponent<EnemyShoot>().enabled = false;
        }
    }

    /// <summary>
    /// Leaving stops the countdown and turns EnemyShoot back on for that same reference.
    /// </summary>
    void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.collider.gameObject.tag == "Enemy")
        {
            isEnemy2 = false;
            enemy.GetComponent<EnemyShoot>().enabled = true;
        }
    }
}
