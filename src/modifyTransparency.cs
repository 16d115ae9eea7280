/*
 * Sets the attached Image's alpha once at start, keeping its red, green and blue channels
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class modifyTransparency : MonoBehaviour
{

    public float alpha;
    void Start()
    {
        GetComponent<Image>().color = new Color(GetComponent<Image>().color.r, GetComponent<Image>().color.g, GetComponent<Image>().color.b, alpha);

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
