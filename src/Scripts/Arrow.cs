/*
 * Moves an arrow sprite downward each frame, turns it to face its swipe direction and, once its
 * outro starts, fades it out over OutroTimer seconds and then destroys it. The twin field links
 * two arrows made by one spawn.
 */
using UnityEngine;

public class Arrow : MonoBehaviour 
{
    public float OutroTimer = 1;
    public bool outro = false;
    public float speed = 1f;
    float outroTimer;

    private MiniGestureRecognizer.SwipeDirection direction;
    public Arrow twin;

    
    Color c;
    // Use this for initialization
    void Start () 
	{
        outroTimer = OutroTimer;
    }
	
	// Update is called once per frame
	void Update () 
	{
        transform.position += new Vector3(0, -speed * Time.deltaTime, 0);
        if (outro)
        {
            outroTimer -= Time.deltaTime;
            // Alpha is the time left divided by OutroTimer. For example, OutroTimer 1 with 0.4 s
            // left gives alpha 0.4. RGB comes from c, which keeps its default until SetColor runs.
            GetComponent<SpriteRenderer>().color = new Color(c.r, c.g, c.b, outroTimer * (1 / OutroTimer));

            if (GetComponent<SpriteRenderer>().color.a < 0)
                Destroy(gameObject);
        }

    }
    public void StartOutro()
    {
        outro = true;    
    }
    public void SetColor(Color nc)
    {
        c = nc;
        // Reuses the current fade alpha, so recolouring an arrow does not reset its fade.
        GetComponent<SpriteRenderer>().color = new Color(c.r, c.g, c.b, outroTimer * (1 / OutroTimer));
    }

    public void SetDirection(MiniGestureRecognizer.SwipeDirection value)
    {
        direction = value;
        if (value == MiniGestureRecognizer.SwipeDirection.Right)
            transform.eulerAngles = new Vector3(0, 0, 0);
        if (value == MiniGestureRecognizer.SwipeDirection.Up)
            transform.eulerAngles = new Vector3(0, 0, 90);
        if (value == MiniGestureRecognizer.SwipeDirection.Left)
            transform.eulerAngles = new Vector3(0, 0, 180);
        if (value == MiniGestureRecognizer.SwipeDirection.Down)
            transform.eulerAngles = new Vector3(0, 0, 270);
    }

    public MiniGestureRecognizer.SwipeDirection GetDirection()
    {
        return direction;
    }
}
