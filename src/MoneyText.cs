/*
 * Floating money label spawned by GUIController. Init parents it to a UI rect at the screen spot
 * of a world position and colours it by sign. Each GUI pass then moves it toward a fixed point
 * near the top, shrinks its font to 80% and fades text and outline over CHANGE_BALANCE_COOLDOWN
 * seconds. Update destroys it after lifeTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoneyText : MonoBehaviour
{
    private float time;
    private Vector3 targetPosition;
    private Vector3 startPosition;
    private int startFontSize;
    private int targetFontSize;

    public RectTransform rect;
    public Text field;
    public Outline outline;

    private float lifeTime = 20;
    private float targetY = 900;

    public Color greenColor;
    public Color redColor;

    public void Init(RectTransform parent, Vector3 position, string text, bool positive)
    {
        this.rect.SetParent(parent.transform, false);

        var w = parent.rect.width;
        var h = parent.rect.height;

        var delta = new Vector2(w/2, h/2);

        var point = Camera.main.WorldToViewportPoint(position);
        // Viewport coordinates run 0..1 from the bottom-left. Scaling by the parent size and
        // subtracting half of it gives a position relative to a centred parent pivot; e.g.
        // viewport (0.5, 0.5) maps to (0, 0).
        var vector = new Vector2(point.x * w, point.y * h);

        rect.localPosition = vector - delta;

        startFontSize = field.fontSize;
        targetFontSize = (int)(field.fontSize * 0.8f);

        field.text = text;

        
        if (positive)
        {

            field.color = greenColor;
        }
        else
        {
            field.color = redColor;
        }

        startPosition = rect.transform.localPosition;
        targetPosition = new Vector3(0, targetY, 0);
    }

    private void OnGUI()
    {
        // Past the cooldown t exceeds 1; the lerps clamp, so the label rests invisible at the
        // target until it is destroyed.
        var t = time / GameController.CHANGE_BALANCE_COOLDOWN;
        rect.transform.localPosition = Vector3.Lerp(startPosition, targetPosition, t);
        field.fontSize = (int)Mathf.Lerp(startFontSize, targetFontSize, t);
        field.color = new Color(field.color.r, field.color.g, field.color.b, Mathf.Lerp(1, 0, t));
        outline.effectColor = new Color(field.color.r, field.color.g, field.color.b, Mathf.Lerp(1, 0, t));
    }

    private void Update()
    {
        time += Time.deltaTime;

        if (time > lifeTime)
        {
            Destroy(gameObject);
        }
    }
}
