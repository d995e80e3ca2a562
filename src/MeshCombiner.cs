/*
 * At Start, merges the meshes of every MeshFilter with a Renderer under this object into one new
 * mesh on this object. It then hides those sources by disabling their renderers, or by
 * deactivating them when keepColliders is false.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class MeshCombiner : MonoBehaviour {

	public bool disableAtStart;
	public bool keepColliders = true;

	void Start () {
		CombineMeshes();
	}

	void Update () {
	
	}

	private void CombineMeshes() {
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		CombineInstance[] combineInstances = new CombineInstance[meshFilters.Length];
		int count = 0;
		
		for(int i = 0; i < meshFilters.Length; i++)
		{
			if(meshFilters[i].gameObject.GetComponent<Renderer>() == null)
				continue;

			if(meshFilters[i].sharedMesh != null)
			{
				combineInstances[count].mesh = meshFilters[i].sharedMesh;
				// Vertices are baked in world coordinates and then drawn through this object's own
				// transform.
				combineInstances[count].transform = meshFilters[i].transform.localToWorldMatrix;
				count++;
			}
			if(keepColliders)
				meshFilters[i].gameObject.GetComponent<Renderer>().enabled = false;
			else
				meshFilters[i].gameObject.SetActive(false);
		}
		// Trimmed to count because filters without a sharedMesh leave no entry.
		System.Array.Resize(ref combineInstances, count);
		
		transform.GetComponent<MeshFilter>().mesh = new Mesh();
		transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combineInstances);
		// This object's own MeshFilter is among those found, so the loop may have hidden it; these
		// lines undo that.
		transform.gameObject.GetComponent<Renderer>().enabled = true;
		transform.gameObject.SetActive(true);

		if(disableAtStart)
			gameObject.SetActive(false);
	}
}
