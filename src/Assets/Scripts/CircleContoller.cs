/*
 * Turns a circle's rigid body backwards or forward by rotationSpeed degrees per second on each
 * physics step, or leaves it still. On request it paints its own sprite and every child sprite
 * with the chosen color at full opacity. Awake derives its position index from its layer.
 */
using UnityEngine;

public class CircleContoller : MonoBehaviour
{
    public enum CircleRortations
    {
        backwards,forward,none
    }
    public CircleRortations circleRortation;
    public int rotationSpeed = 60;
    public Color color;
	public int position;
	private void Awake()
	{
		// Layer 9 gives 1, layer 10 gives 0, and any other layer gives 2.
		position = gameObject.layer == 9 ? 1 : (gameObject.layer == 10 ? 0 : 2);
	}

	public void ApplyColor()
    {
        color.a = 1;

        foreach (var item in GetComponentsInChildren<Transform>())
        {
            if (item.GetComponent<SpriteRenderer>())
            {
                item.GetComponent<SpriteRenderer>().color = color;
            }
        }
        GetComponent<SpriteRenderer>().color = color;
    }

    private void FixedUpdate()
    {
        if(circleRortation == CircleRortations.backwards)
        {
            GetComponent<Rigidbody2D>().MoveRotation(GetComponent<Rigidbody2D>().rotation - Time.deltaTime * rotationSpeed);
        }else if (circleRortation == CircleRortations.forward)
        {
            GetComponent<Rigidbody2D>().MoveRotation(GetComponent<Rigidbody2D>().rotation + Time.deltaTime * rotationSpeed);
        }
    }
}
