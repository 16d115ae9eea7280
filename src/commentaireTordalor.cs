/*
 * Downloads text from a fixed web address with the WWW class and, once the request finishes, shows
 * the response in this object's Text component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class commentaireTordalor : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Check());
    }

    IEnumerator Check()
    {
        WWW w = new WWW("https://comments.example/commentaire-Arcade-Fitness");
        yield return w;
        GetComponent<Text>().text = w.text;
    }
}
