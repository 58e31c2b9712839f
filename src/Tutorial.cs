/*
 * Shows tutorial objects once, until a press of Fire1 or Space fades them out and records
 * completion in PlayerPrefs so later runs destroy it at start. Start hides the objects, Update
 * then runs the fade-in routine, and the active flag gates input until that routine ends.
 */
using UnityEngine;
using System.Collections;
using System;
using TMPro;

public class Tutorial : MonoBehaviour {

    public GameObject[] tutorialObjects;
    [NonSerialized]
    public TextMeshPro[] textmeshs;
    bool turningOff=false;
    bool active = false;
    bool activating = false;
    public static Tutorial Instance;

    // Use this for initialization
    void Start () {
        Instance = this;
        if (PlayerPrefs.HasKey("TutorialComplete")) {
            Destroy(gameObject);
        }
        else {
            foreach (GameObject go in tutorialObjects) {
                go.SetActive(false);
            }
        }
        
    }
	
	// Update is called once per frame
	void Update () {
        // The activating flag keeps this from starting the routine again while the one-second
        // fade-in runs.
        if (!active && !activating) {
            Activate();
        }
        else if (active) {
            if (Input.GetButtonDown("Fire1") || Input.GetKeyDown(KeyCode.Space)) {
                // turningOff keeps repeat presses from queuing more fades.
                if (!turningOff) {
                    turningOff = true;
                    foreach (GameObject go in tutorialObjects) {
                        StartCoroutine(AlphaOff(go.GetComponent<Renderer>().material, 0, 1));
                        Invoke("Seppuku", 1.1f);
                    }
                }
                
            }
        }


    }

    public void Activate(){
        StartCoroutine(ActivateRoutine());
    }

    IEnumerator ActivateRoutine() {
        activating = true;
        foreach (GameObject go in tutorialObjects) {
            go.SetActive(true);
        }

        // Needs at least two entries; the first fades to 0.75 alpha and the second to full alpha
        // over one second.
        StartCoroutine(AlphaOff(tutorialObjects[0].GetComponent<Renderer>().material, 0.75f, 1));
        StartCoroutine(AlphaOff(tutorialObjects[1].GetComponent<Renderer>().material, 1f, 1));


        yield return new WaitForSeconds(1f);
        active = true;
        activating = false;
    }

    IEnumerator AlphaOff(Material mat, float value, float time) {
        Color colOld = mat.color;
        Color colNew = colOld;
        colNew.a = value;

        float alpha = 0;
        // Fades from the material's alpha at call time to value over time seconds, then sets it
        // exactly.
        while (alpha < 1) {

            mat.color = Color.Lerp(colOld, colNew, alpha);



            yield return null;
            alpha += Time.deltaTime / time;
        }
        mat.color = colNew;
    }

    void Seppuku() {
        PlayerPrefs.SetInt("TutorialComplete", 1);
        Destroy(gameObject);
    }
}
