using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Holds a public target value; none of its methods do anything.
/// </summary>
public class targetframe : MonoBehaviour
{
    public int target;
    // Use this for initialization
    void Awake()
    {

    }
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
