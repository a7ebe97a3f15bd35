/*
 * A wheel animation exposing a WebScale, 1.2 on each axis by default.
 */
using UnityEngine;

public class StealAnimation : WheelAnimation {
    public Vector3 WebScale = new Vector3(1.2f, 1.2f, 1.2f);

    protected override void Start() {
        base.Start();
    } //protected override void Start() 
}
