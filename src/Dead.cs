using UnityEngine;

public class Dead : MonoBehaviour
{
    private float timeLeft = 60f;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        timeLeft -= Time.deltaTime;
        if (timeLeft < 0)
        {
            // The body is destroyed rather than pooled, 60 seconds after it appears.
            Destroy(this.gameObject);
        }
    }
}
