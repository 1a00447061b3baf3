/*
 * Lets the mouse drag this sprite. The sprite greys while hovered, and while the button is held
 * Update places it on the cursor ray.
 */
using UnityEngine;

public class DragAndDrop : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;
    private bool dragging;
    private float distance;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void OnMouseEnter()
    {
        spriteRenderer.color = Color.gray;
    }
    private void OnMouseExit()
    {
        spriteRenderer.color = Color.white;
    }
    private void OnMouseDown()
    {
        // Holding this camera distance fixed keeps the object's depth from jumping while it
        // follows the cursor.
        distance = Vector3.Distance(transform.position, Camera.main.transform.position);
        dragging = true;
    }
    private void OnMouseUp()
    {
        dragging = false;
    }

    private void Update()
    {
        if (dragging)
        {
            Ray rayPoint = Camera.main.ScreenPointToRay(Input.mousePosition);
            Vector3 rayPoint2 = rayPoint.GetPoint(distance);
            transform.position = rayPoint2;
        }
    }
}
