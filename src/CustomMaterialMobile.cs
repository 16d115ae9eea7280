using UnityEngine;

public class CustomMaterialMobile: MonoBehaviour {

private Renderer rend;
public Material mat;
bool done = false;
public int index;
// Use this for initialization
void Start () {


}


}
