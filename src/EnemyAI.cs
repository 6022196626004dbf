/*
 * Gives a Rigidbody test controls: K turns it toward the object named "player" and applies one
 * forward impulse of act_speed, and holding S pushes it forward continuously. Every frame its X
 * and Z rotation are zeroed so it only turns about Y.
 */
using UnityEngine;

public class EnemyAI : MonoBehaviour {
    //add force的值
    public float act_speed;
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        if (Input.GetKeyDown(KeyCode.K)) {
            //按下K键角色转向玩家并且往前冲
            GameObject aim = GameObject.Find("player");
            // The target point takes this object's own height, so LookAt turns it horizontally
            // without tilting.
            this.transform.LookAt(new Vector3(aim.transform.position.x, this.transform.position.y, aim.transform.position.z));
            this.GetComponent<Rigidbody>().AddForce(transform.forward * act_speed, ForceMode.Impulse);
        }
        else if (Input.GetKey(KeyCode.S)) {
            //按下S键角色一直往前走
            this.GetComponent<Rigidbody>().AddForce(transform.forward * act_speed, ForceMode.Force);
        }
        //设定角色只能在y轴旋转
        this.transform.localEulerAngles = new Vector3(0, this.transform.localEulerAngles.y, 0);
    }
}
