/*
 * Shows one of two crate models depending on the current level number and, on the second model,
 * blinks its second material slot by swapping between two materials about once per second. Start
 * looks up the level settings and picks the model, and Update retries that lookup every frame
 * until both the settings and a renderer are found. The blinking only runs after that.
 */
using UnityEngine;

public class CaisseExplosiv : MonoBehaviour
{

	private MeshRenderer render;
	private ParametresNiveau niv;
	public GameObject[] models;
	public Material[] materials;
	private float materialTime = 0f;
	private int materialIndex = 0;
	// Start is called before the first frame update
	void Start()
	{
		this.niv = GameObject.Find("ParametresNiveau").GetComponent<ParametresNiveau>();
		// Levels 33 to 40 use models[1]; any other level uses models[0]. Only the chosen model is
		// activated and the other is left as it is.
		if (this.niv != null && this.niv.num > 32 && this.niv.num <= 40)
		{
			this.models[1].SetActive(true);
			this.render = this.models[1].GetComponent<MeshRenderer>();
		}
		else if (this.niv != null)
		{
			this.models[0].SetActive(true);
			this.render = this.models[0].GetComponent<MeshRenderer>();
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (this.niv == null || this.render == null)
		{
			this.niv = GameObject.Find("ParametresNiveau").GetComponent<ParametresNiveau>();
			if (this.niv != null && this.niv.num > 32 && this.niv.num <= 40)
			{
				this.models[1].SetActive(true);
				this.render = this.models[1].GetComponent<MeshRenderer>();
			}
			else if (this.niv != null)
			{
				this.models[0].SetActive(true);
				this.render = this.models[0].GetComponent<MeshRenderer>();
			}
		}
		else
		{
			if (this.models[1].activeSelf)
			{
				this.materialTime += Time.deltaTime;
				// Subtracting instead of resetting keeps the overshoot, so 1.03 leaves 0.03 and
				// the swaps stay close to one second apart.
				if (this.materialTime > 1.0f)
				{
					this.materialTime -= 1.0f;
					// Keeps slot 0 and puts materials[materialIndex] in slot 1; the index then
					// alternates 0, 1, 0, 1.
					this.render.materials = new Material[] { this.render.materials[0], this.materials[this.materialIndex] };
					materialIndex = (materialIndex+1)%2;
				}
			}
		}
	}
}
