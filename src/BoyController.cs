using UnityEngine;

/// <summary>
/// Holds the head collider that MolotController treats as shown when enabled.
/// </summary>
public class BoyController : MonoBehaviour {
    public CapsuleCollider2D Head;
    public Animator Animator;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
