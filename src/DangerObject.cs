/*
 * Registers its transform with the danger indicator on Awake, and removes it again when
 * RemoveDangerObject is called.
 */
using UnityEngine;

public class DangerObject : MonoBehaviour
{
	void Awake()
	{
		RegisterDangerObject();
	}

	void Update()
	{
	}

	public void RegisterDangerObject()
	{
		DangerIndicator.instance.RegisterObject(transform);
	}

	public void RemoveDangerObject()
	{
		DangerIndicator.instance.RemoveObject(transform);
	}
}
