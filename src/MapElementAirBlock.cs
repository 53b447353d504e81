/*
 * Restores a scaled, trigger-only block on the obstacle layer from level JSON and writes its scale
 * back, so a saved block reloads at the same size.
 */
using LitJson;
using UnityEngine;

public class MapElementAirBlock : MapElement
{
	public override MapElementType type
	{
		get { return MapElementType.AirBlock; }
	}

	public override string resPathPrefix
	{
		get { return "Entities/MapElement/AirBlock/"; }
	}

	public override void Serialize(JsonData jsonData)
	{
		base.Serialize(jsonData);
		// Scale comes from the sx, sy and sz keys, the same keys ToJson writes below.
		transform.localScale = new Vector3((float)(double)jsonData["sx"], (float)(double)jsonData["sy"], (float)(double)jsonData["sz"]);
		gameObject.layer = GameWorldUtils.Layer_Obstacle;
		// The block stays on the obstacle layer, but as a trigger it reports contacts without
		// physically stopping bodies.
		gameObject.GetComponent<Collider>().isTrigger = true;
	}

	public override JsonData ToJson()
	{
		JsonData jsonData = base.ToJson();
		jsonData["sx"] = transform.localScale.x;
		jsonData["sy"] = transform.localScale.y;
		jsonData["sz"] = transform.localScale.z;
		return jsonData;
	}
}
