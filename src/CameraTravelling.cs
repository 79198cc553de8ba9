using UnityEngine;

public class CameraTravelling : MonoBehaviour
{

    // Update is called once per frame
    void Update()
    {
        // Space fires the camera motion animation each time it is pressed.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            GetComponent<Animator>().SetTrigger("TriggerMotion");
        }
    }
}
