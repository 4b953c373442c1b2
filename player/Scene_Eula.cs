// Builder of the Eula scene: EulaManager with its text styles; accepting goes on to the sonic splash scene.
using UnityEngine;

public static class Scene_Eula
{
	public static void Build()
	{
		EulaManager eula = new GameObject("EulaManager").AddComponent<EulaManager>();
		eula.TitleStyle = new GUIStyle { name = "EulaTitle", fontSize = 24, fontStyle = FontStyle.Bold, wordWrap = true };
		eula.HeaderStyle = new GUIStyle { name = "EulaHeader", fontSize = 16, fontStyle = FontStyle.Bold, wordWrap = true };
		eula.ParagraphStyle = new GUIStyle { name = "EulaParagraph", fontSize = 13, wordWrap = true };
		eula.ButtonStyle = new GUIStyle { name = "EulaButton", alignment = TextAnchor.MiddleCenter };
		eula.nextScene = ConstValue.SONIC_SPLASH;
	}
}
