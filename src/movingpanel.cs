/*
 * Slides a UI panel sideways between three screen-space spots at half screen height: off-screen
 * left at -width/2, centred at width/2, and off-screen right at 1.5 × width. Each public Move
 * method starts a coroutine that moves the panel speed × deltaTime each frame and then snaps it
 * exactly onto its target. A move that is already running is not stopped by a new call, so
 * overlapping calls drive the same transform together.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class movingpanel : MonoBehaviour
{
    /// <summary>
    /// A value of 2 puts the panel at the right-hand spot on Start; any other value leaves it where
    /// the scene placed it.
    /// </summary>
    public int startPosition;
    private int speed;

    // Use this for initialization
    void Start()
    {
        if (startPosition == 2) gameObject.transform.position = new Vector3(Screen.width * 3 / 2f, Screen.height / 2f, 0);
        // Measured in pixels per second; on a screen 1920 wide, a slide from the right spot to the
        // centre covers 1920 px in about 0.16 s.
        speed = 12000;
    }

    public void MoveToLeft()
    {
        StartCoroutine(MoveToLeftCo());
    }

    /// <summary>
    /// Waits for the frame to end before each step and stops before a step would overshoot; the
    /// final line then snaps the panel onto the right-hand spot.
    /// </summary>
    IEnumerator MoveToRightCo()
    {
        while (transform.position.x < Screen.width * 3 / 2f)
        {
            yield return new WaitForEndOfFrame();
            if (transform.position.x + speed * Time.deltaTime > Screen.width * 3 / 2f)
            {
                break;
            }
            transform.position = new Vector3(transform.position.x + speed * Time.deltaTime, Screen.height / 2f, 0);
        }
        gameObject.transform.position = new Vector3(Screen.width * 3 / 2f, Screen.height / 2f, 0);
    }
    /// <summary>
    /// However the loop exits, the last line snaps the panel onto the left-hand spot.
    /// </summary>
    IEnumerator MoveToLeftCo()
    {
        while (transform.position.x > Screen.width / -2f)
        {
            yield return new WaitForEndOfFrame();
            if (transform.position.x + speed * Time.deltaTime < Screen.width * -3 / 2f)
            {
                break;
            }
            transform.position = new Vector3(transform.position.x - speed * Time.deltaTime, Screen.height / 2f, 0);
        }
        gameObject.transform.position = new Vector3(Screen.width / -2f, Screen.height / 2f, 0);
    }
    /// <summary>
    /// Picks its direction from which side of centre the panel is on. A panel already exactly at
    /// centre takes the else branch, where the loop does not run, and is only snapped.
    /// </summary>
    IEnumerator MoveToCenterCo()
    {
        if (transform.position.x < Screen.width / 2f)
        {
            while (transform.position.x < Screen.width / 2f)
            {
                yield return new WaitForEndOfFrame();
                if (transform.position.x + speed * Time.deltaTime > Screen.width / 2f)
                {
                    break;
                }
                transform.position = new Vector3(transform.position.x + speed * Time.deltaTime, Screen.height / 2f, 0);
            }
            gameObject.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }
        else
        {
            while (transform.position.x > Screen.width / 2f)
            {
                yield return new WaitForEndOfFrame();
                if (transform.position.x + speed * Time.deltaTime < Screen.width / 2f)
                {
                    break;
                }
                transform.position = new Vector3(transform.position.x - speed * Time.deltaTime, Screen.height / 2f, 0);
            }
            gameObject.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }
    }
    public void MoveToRight()
    {
        StartCoroutine(MoveToRightCo());
    }
    public void MoveToCenter()
    {
        StartCoroutine(MoveToCenterCo());
    }
    // Update is called once per frame
    void Update()
    {

    }
}
