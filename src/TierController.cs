/*
 * Runs a shooting-gallery mini-game. An aim container slides in a loop between the transforms
 * under AimPointsContainer, including the container's own transform, since GetComponentsInChildren
 * returns it too; meanwhile the aim circles around it. Fire uses a circle test at the aim to set
 * Defeated on any Target animator it hits. Each enable resets the targets with a random horizontal
 * flip, starts the path at a random point and refills 12 bullets. The game is won when every
 * target is down and lost when the bullets cannot cover the remaining targets; a loss makes the
 * next attempt easier.
 */
using System;
using Fungus;
using UnityEngine;
using UnityEngine.UI;

public class TierController : MonoBehaviour {

    public Flowchart ParkFlowchart;
    public GameObject Aim;
    public GameObject AimContainer;
    public GameObject AimPointsContainer;
    public GameObject[] Bullets;
    public Animator[] Targets;

    Transform[] targetPoints;

    int bullets;
    /// <summary>
    /// Bullets must hold at least this many icons.
    /// </summary>
    int maxBullets = 12;

    /// <summary>
    /// Seconds the aim container takes for each leg between two path points.
    /// </summary>
    float moveTime = 0.33f;
    int currentPoint;
    float startTime;
    float targetTime;

    float rotateSpeed = 4.5f;
    float radius = 0.24f;
    float angle;

    void Awake() {
        targetPoints = AimPointsContainer.transform.GetComponentsInChildren<Transform>();
    }

    void OnEnable() {
        Restart();
    }

    void Update() {
        // Fraction of the current leg done. Vector3.Lerp clamps it, and at 1 UpdatePoint starts
        // the next leg from the point just reached.
        float pos = (Time.time - startTime) / (targetTime - startTime);
        AimContainer.transform.position = Vector3.Lerp(lastPoint, nextPoint, pos);
        if (pos >= 1) {
            UpdatePoint();
        }
        angle += rotateSpeed * Time.deltaTime;
        // A circle of radius 0.24 at 4.5 rad/s makes one turn about every 1.4 s.
        Vector3 offset = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle)) * radius;
        Aim.transform.localPosition = Vector3.zero + offset;
    }

    public void Fire() {
        if (bullets > 0) {
            ParkFlowchart.ExecuteBlock("ShotSound");

            bullets--;
            UpdateBullets();

            // Any Target collider within 0.14 world units of the aim counts as a hit.
            var colliders = Physics2D.OverlapCircleAll(Aim.transform.position, 0.14f);
            foreach (var col in colliders) {
                if (col.tag == "Target") {
                    var animator = col.gameObject.GetComponent<Animator>();
                    // Targets that are already down are skipped, so the defeat sound plays once
                    // per target.
                    if (!animator.GetBool("Defeated")) {
                        ParkFlowchart.ExecuteBlock("DefeatSound");
                        animator.SetBool("Defeated", true);
                    }
                }
            }
            TestEnd();
        }
    }

    void TestEnd() {
        var targetsLeft = 0;
        foreach (var t in Targets) {
            if (!t.GetBool("Defeated")) {
                targetsLeft++;
            }
        }
        if (targetsLeft == 0) {
            Win();
        } else if (bullets == 0 || bullets < targetsLeft) {
            Lose();
        }
    }

    void Win() {
        ParkFlowchart.ExecuteBlock("TireWin");
        gameObject.SetActive(false);
    }

    void Lose() {
        // Shrinks the aim's circle (0.24 to 0.216) and slows the path (0.33 s to 0.363 s per leg).
        // Restart does not reset these fields, so the changes add up over attempts.
        radius *= 0.9f;
        moveTime *= 1.1f;
        ParkFlowchart.ExecuteBlock("TireFail");
        gameObject.SetActive(false);
    }

    void Restart() {
        foreach (var t in Targets) {
            t.SetBool("Defeated", false);
            var lscale = t.gameObject.transform.localScale;
            t.gameObject.transform.localScale = new Vector3((UnityEngine.Random.Range(0, 2) != 0 ? 1 : -1) * lscale.x, lscale.y, lscale.z);
        }

        currentPoint = UnityEngine.Random.Range(0, targetPoints.Length);
        AimContainer.transform.position = lastPoint;
        // Starts the first leg's timer and advances currentPoint.
        UpdatePoint();

        bullets = maxBullets;
        UpdateBullets();
        for (int i = 0; i < maxBullets; i++) {
            Bullets[i].gameObject.SetActive(true);
        }
    }

    void UpdateBullets() {
        // Hides the icons from index bullets upward, leaving one visible per remaining bullet.
        for (int i = bullets; i < maxBullets; i++) {
            Bullets[i].gameObject.SetActive(false);
        }
    }

    Vector3 lastPoint {
        get {
            return targetPoints[currentPoint].position;
        }
    }

    Vector3 nextPoint {
        get {
            // Wraps past the last point back to 0, so the path loops.
            int next = currentPoint + 1 >= targetPoints.Length ? 0 : currentPoint + 1;
            return targetPoints[next].position;
        }
    }

    void UpdatePoint() {
        startTime = Time.time;
        targetTime = startTime + moveTime;
        
        currentPoint++;
        if (currentPoint >= targetPoints.Length) {
            currentPoint = 0;
        }
    }
}
