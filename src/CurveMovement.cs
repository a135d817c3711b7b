/*
 * Shows a curving ball while spin is set. LateUpdate hides this object's mesh, shows its first
 * child's mesh, and moves that child sideways by a parabolic amount that is 0 at the start and end
 * of the flight time T and equals level halfway. The side depends on
 * SceneControllerOffline.instance.cpuTurn and on whether target lies at smaller x than origin.
 * With spin off, this object's own mesh is shown and the child's is hidden.
 */
using UnityEngine;

public class CurveMovement : MonoBehaviour {

    /// <summary>
    /// Read every frame by LateUpdate while spin is set; t and right are overwritten there on each
    /// call.
    /// </summary>
    public Vector3 origin;
    public Vector3 target;
    public float T;
    public float t0;
    public float t;
    public bool spin;
    public bool right;
    public float level;
    float a;
    float b;
    float h;

    // Use this for initialization
    void Start()
    {

    }

    void LateUpdate()
    {
        if (this.spin)
        {
            // Time since the curve started, measured from t0.
            this.t = Time.time - t0;
            // Parabola parameters.
            this.a = Vector3.Distance(origin, target);
            this.b = level; // shape of curve, the higher the more curvature
            // a cancels out, leaving h = level * (1 - ((T - 2t)/T)^2). Example: with level 0.2, T
            // 1 and t 0.25, the ratio is 0.5, its square 0.25, and h = 0.15. After T, h becomes
            // negative.
            this.h = (-b / (a * a)) * (a * ((T) - 2 * t) / T) * (a * ((T) - 2 * t) / T) + b;

            // cpuTurn reverses the mapping: with cpuTurn, a target at smaller x than origin means
            // right; without it, a target at equal or larger x means right.
            if(SceneControllerOffline.instance.cpuTurn)
            {
                if (target.x < origin.x)
                    this.right = true;
                else
                    this.right = false;
            }
            else
            {
                if (target.x < origin.x)
                    this.right = false;
                else
                    this.right = true;
            }

            // A left curve flips the offset to the other side of the flight line.
            if (!right)
                h = -h;

            Vector3 dir = (target - origin).normalized;
            Vector3 up = Vector3.up;
            // Cross(dir, up) is horizontal and perpendicular to the flight direction; scaled by h,
            // it gives the child's sideways offset from this object.
            Vector3 swerve = Vector3.Cross(dir, up).normalized;
            swerve *= h;

            this.GetComponent<MeshRenderer>().enabled = false;
            this.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
            this.transform.GetChild(0).transform.position = transform.position + swerve;
        }
        else
        {
            this.GetComponent<MeshRenderer>().enabled = true;
            this.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
        }
    }
}
