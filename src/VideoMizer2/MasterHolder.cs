/*
 * Four holder classes each keep three parallel copies of their settings: a Def set with built-in
 * values, a plain set that ResetHolder overwrites from the Def set, and a UserDef set that
 * ResetHolder never touches. Until ResetHolder runs, the plain fields hold C# defaults (false, 0),
 * not the Def values.
 */
namespace VideoMizer2
{
	public class SetOptimizeHolder
	{
		public bool bUseOptimizeDef = true;
		public bool bAutoOptimizeDef;
		public int iOptimizeValueDef = 100;
		public bool bHDRDef;
		public bool bAutoColorDef = true;
		/// <summary>
		/// Before ResetHolder, iOptimizeValue is 0 and bUseOptimize is false; after it, they are
		/// 100 and true.
		/// </summary>
		public bool bUseOptimize;
		public bool bAutoOptimize;
		public int iOptimizeValue;
		public bool bAutoColor;
		public bool bHDR;

		/// <summary>
		/// UserDef fields start equal to their Def counterparts, but no method in these classes
		/// reads or writes them.
		/// </summary>
		public bool bUseOptimizeUserDef = true;
		public bool bAutoOptimizeUserDef;
		public int iOptimizeValueUserDef = 100;
		public bool bHDRUserDef;
		public bool bAutoColorUserDef = true;

		/// <summary>
		/// Copies each Def field into its plain field, so any earlier changes to the plain fields
		/// are lost.
		/// </summary>
		public void ResetHolder()
		{
			bUseOptimize = bUseOptimizeDef;
			bAutoOptimize = bAutoOptimizeDef;
			iOptimizeValue = iOptimizeValueDef;
			bAutoColor = bAutoColorDef;
			bHDR = bHDRDef;
		}
	}

	public class SetStabilizeHolder
	{
		public bool bUseStabilizeDef;
		public bool bAutoStabilizeDef;
		public int iStabilizeModeDef = 1;
		public int iStabilizeStrengthDef;
		public int iFeatureCountDef = 128;
		public bool bDrawMotionDef;
		public bool bResizeDef;

		public bool bUseStabilize;
		public bool bAutoStabilize;
		public int iStabilizeMode;
		public int iStabilizeStrength;
		public int iFeatureCount;
		public bool bDrawMotion;
		public bool bResize;

		public bool bUseStabilizeUserDef;
		public bool bAutoStabilizeUserDef;
		public int iStabilizeModeUserDef = 1;
		public int iStabilizeStrengthUserDef;
		public int iFeatureCountUserDef = 128;
		public bool bDrawMotionUserDef;
		public bool bResizeUserDef;

		/// <summary>
		/// With unchanged Def fields, this sets iStabilizeMode to 1, iFeatureCount to 128, and
		/// every other plain field to false or 0.
		/// </summary>
		public void ResetHolder()
		{
			bUseStabilize = bUseStabilizeDef;
			bAutoStabilize = bAutoStabilizeDef;
			iStabilizeMode = iStabilizeModeDef;
			iStabilizeStrength = iStabilizeStrengthDef;
			iFeatureCount = iFeatureCountDef;
			bDrawMotion = bDrawMotionDef;
			bResize = bResizeDef;
		}
	}

	public class SetRotateHolder
	{
		public bool bUseRotateDef;
		public int iRotateAngleDef;

		public bool bUseRotate;
		public int iRotateAngle;

		public bool bUseRotateUserDef;
		public int iRotateAngleUserDef;

		public void ResetHolder()
		{
			bUseRotate = bUseRotateDef;
			iRotateAngle = iRotateAngleDef;
		}
	}
	public class Set2Dto3DHolder
	{
		public bool bUse3DDef;

		public bool bUse3D;

		public bool bUse3DUserDef;

		/// <summary>
		/// Only bUse3D is reset; bUse3DUserDef keeps whatever value it already had.
		/// </summary>
		public void ResetHolder()
		{
			bUse3D = bUse3DDef;
		}
	}
}
