/*
 * Sells a door: while the player touches its collider, pressing E with enough money deducts
 * doorPrice, and the door destroys itself on the next Update.
 */
using UnityEngine;

public class DoorBuy : MonoBehaviour
{
    private Bank bank;
    [SerializeField]
    private GameObject player;
    public float doorPrice = 100;
    public bool playerPresent = false;
    public bool isPurchased = false;
    // Start is called before the first frame update
    void Start()
    {
        // player must be assigned in the Inspector and carry the Bank component.
        bank = player.GetComponent<Bank>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isPurchased)
        {
            Destroy(this.gameObject);
        }
        if (Input.GetKeyDown(KeyCode.E) && playerPresent && !isPurchased)
        {
            
            // Example: with 250 in the bank and doorPrice 100 the player is left with 150; with
            // less than 100 nothing happens.
            if (bank.currentBank >= doorPrice)
            {
                bank.currentBank -= doorPrice;
                isPurchased = true;
                Debug.Log("purchased door2");
            }
        }
    }
    void OnCollisionStay2D(Collision2D collision)
{
    if (collision.collider.gameObject.tag == "Player")
    {
        playerPresent = true;
    }
}
void OnCollisionExit2D(Collision2D collision)
{
    if (collision.collider.gameObject.tag == "Player")
    {
        playerPresent = false;
    }
}
}
