/*
 * Handles contacts: physical collisions only draw debug rays and log names, while trigger entries
 * either switch to the training view on a "basket" tag or report a floor hit. The collided flag on
 * SceneControllerOffline stops repeated scoring until something clears it. FloorHitCo plays the
 * floor sound, waits, then starts PointDoneCo.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class OnCollisionScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void OnCollisionEnter(Collision collision)
    {
        
        foreach (ContactPoint contact in collision.contacts)
        {
            // Each ray stays visible for 2 seconds.
            Debug.DrawRay(contact.point, contact.normal, Color.white, 2f);
            Debug.Log(collision.gameObject.name);
                    }
    }

    IEnumerator FloorHitCo() {
        AudioManager.instance.PLAYFLOOR();

        // The point completes half a second after the sound starts.
        yield return new WaitForSeconds(0.5f);

        StartCoroutine(SceneControllerOffline.instance.PointDoneCo());
    }
    void OnTriggerEnter(Collider other)
    {
        // Returning here means a basket hit never reaches the scoring branch.
        if (other.gameObject.tag == "basket")
        {
            SceneControllerOffline.instance.stop2 = true;
            GameObject.Find("MainCamera").GetComponent<SmoothCamera>().MoveToTraining();
            GameObject.Find("TheOne").GetComponent<Animator>().Play("fall");
            sayingcontroller.instance.Training();

            return;
        }
        if (SceneControllerOffline.instance.collided == false &&
            GameManager.instance.training == false)
        {
            // Offline, scoring happens locally with no network call.
            if (GameManager.instance.online == false)
            {
                SceneControllerOffline.instance.collided = true;
                StartCoroutine(FloorHitCo());
                return;
            }
            // Online, only the side matching the turn reports; otherwise collided stays false.
            if (GameManager.instance.whoIAm == 1 && SceneControllerOffline.instance.cpuTurn == false)
            {
                SceneControllerOffline.instance.myPlayer.CallRpcPointDone();
                SceneControllerOffline.instance.collided = true;
                StartCoroutine(FloorHitCo());
            }
            if (GameManager.instance.whoIAm != 1 && SceneControllerOffline.instance.cpuTurn == true)
            {
                SceneControllerOffline.instance.myPlayer.CallCmdPointDone();
                SceneControllerOffline.instance.collided = true;
                StartCoroutine(FloorHitCo());
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
