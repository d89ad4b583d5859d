/*
 * Each frame, snaps the object's world x to its parent's and clears its rotation, keeping y and z.
 */
using UnityEngine;

public class ArrowSelector : MonoBehaviour {

    // Update is called once per frame
    void Update() {

        Transform pai = this.transform.parent;
        if (pai != null) {
            Vector3 aux = this.transform.position;
            aux.x = pai.position.x;
            this.transform.position = aux;
            this.transform.eulerAngles = Vector3.zero;
        }
    }
}
