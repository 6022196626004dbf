using UnityEngine;

public class AnimatorTime : MonoBehaviour {
    private Animator anim;
    private float anim_time;
    // Use this for initialization
    void Start () {
        anim = GetComponent<Animator>();
        // Length in seconds of layer 0's state at Start; it is not refreshed later.
        anim_time = anim.GetCurrentAnimatorStateInfo(0).length;
	}

    private bool isRotateSelf;
    // Update is called once per frame
    void Update () {
	
	}
}
