/*
 * Writes a percent value into the UIProgressBar on ProgressBar, raising negatives to 0, and reads
 * it back, returning 0 when ProgressBar is unset.
 */
using UnityEngine;

public class NPCBlood : ObjectBase {

	public UnityEngine.GameObject ProgressBar = null;
	public UnityEngine.GameObject LevelLabel = null;
	
	public void setPercent(float percent)
	{
		if (percent < 0) {
			percent = 0;		
		}
		
		if (ProgressBar != null) {
			ProgressBar.GetComponent<UIProgressBar>().value = percent;
		}	
	}
	
	public float getPercent()
	{
		float percent = 0.0f;
		if (ProgressBar != null) {
			percent = ProgressBar.GetComponent<UIProgressBar>().value;
		}	
		
		return percent;
	}
}
