/*
 * Spawns a copy of the itemText prefab at this object and types itemName into it. Each frame
 * reveals one more letter. A revealed letter shows a random capital until its own timer reaches
 * letterSpawnTime, and slots not yet revealed are spaces. After 120 units both objects are
 * destroyed.
 */
using UnityEngine;

public class ItemLabel : MonoBehaviour
{
	public GameObject itemText;
	public string itemName;
	public float letterSpawnTime;

	int currentLetter;
	float[] letterDisplayTimer;
	TextMesh textMesh;

	float endTimer;

	// Use this for initialization
	void Start()
	{
		// The prefab reference is replaced by its clone, so the Destroy at the end removes the
		// clone.
		itemText = Instantiate(itemText);
		itemText.transform.position = transform.position;
		textMesh = itemText.GetComponent<TextMesh>();
		letterDisplayTimer = new float[itemName.Length];
	}

	// Update is called once per frame
	void Update()
	{
		if (itemName.Length > 0 && currentLetter < itemName.Length)
			currentLetter++;

		textMesh.text = string.Empty;
		for (int i = 0; i < itemName.Length; i++)
		{
			if (i < currentLetter)
			{
				if (letterDisplayTimer[i] < letterSpawnTime)
				{
					letterDisplayTimer[i] += FPStage.deltaTime;

					string allLetters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
					char c = allLetters[Random.Range(0, allLetters.Length)];
					textMesh.text += c;
				}
				else
					textMesh.text += itemName[i];
			}
			else
				textMesh.text += " ";
		}

		endTimer += FPStage.deltaTime;
		if (endTimer > 120f)
		{
			Destroy(itemText.gameObject);
			Destroy(gameObject);
		}
	}
}
