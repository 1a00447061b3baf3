/*
 * Runs a timed round of hitting boys. At shrinking intervals a random hidden boy is shown through
 * its Animator, each boy with an enabled Head adds to damage every frame, and a click hides a boy
 * again. Lasting GameTime seconds runs VictoryMolot, while reaching MaxTime damage first runs
 * FailMolot.
 */
using Fungus;
using System.Linq;
using UnityEngine;

public class MolotController : MonoBehaviour {
    public Flowchart CinemaFlowchart;
    public BoyController[] boys;
    private float startTime;
    public float GameTime = 60;
    public float MaxTime = 10;
    private float damage;
    public float StartCooldown = 9;
    private float cooldown;
    private float nextTime;

    private void OnEnable()
    {
        Restart();
    }
    // Use this for initialization
    void Restart () {
        this.startTime = Time.time;
        this.damage = 0;
        this.cooldown = this.StartCooldown;
        this.nextTime = Time.time;
        foreach (var b in this.boys)
        {
            b.Animator.SetBool("Showed", false);
        }
    }

    public void OnClickBoy(BoyController b)
    {
        b.Animator.SetBool("Showed", false);
        this.CinemaFlowchart.ExecuteBlock("DefeatSound");
    }
	
	private void Update () {
        foreach (var b in this.boys)
        {
            if (b.Head.enabled)
            {
                // Damage adds up for each exposed boy, so two boys up for 1 s add 2.
                this.damage += Time.deltaTime;
            }
        }
        if (Time.time >= this.nextTime)
        {
            this.ShowBoy();
            this.nextTime = Time.time + this.cooldown;

            // The gap shrinks by 15% after each appearance, down to 1 s: 9, 7.65, 6.5 and so on.
            this.cooldown *= 0.85f;
            if (this.cooldown < 1)
            {
                this.cooldown = 1;
            }
        }
        if (Time.time >= startTime + GameTime)
        {
            //victory
            CinemaFlowchart.ExecuteBlock("VictoryMolot");
        }
        else if (damage >= MaxTime)
        {
            // The threshold rises by 20% with each failure.
            MaxTime *= 1.2f;
            CinemaFlowchart.ExecuteBlock("FailMolot");
        }
	}
    private void ShowBoy()
    {
        // Only boys whose Head is disabled can be shown; if there are none, no boy appears this
        // time.
        BoyController[] boyArr = this.boys.Where(b => !b.Head.enabled).ToArray();
        if (boyArr.Length > 0)
        {
            BoyController bc = boyArr[Random.Range(0, boyArr.Length)];
            bc.Animator.SetBool("Showed", true);
        }
    }
}
