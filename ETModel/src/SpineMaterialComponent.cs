/*
 * Switches a Spine material between its normal and outline shader by rewriting the prefix of the
 * shader name and looking up the new shader by name. Awake caches the outline color property ID
 * and the static inst reference, so it must run before SetOutlineMat uses that ID.
 */
using UnityEngine;

namespace ETModel
{
	public class SpineMaterialComponentAwakeSystem : AwakeSystem<SpineMaterialComponent>
	{
		public override void Awake(SpineMaterialComponent self)
		{
			self.Awake();
		}
	}
	
	public class SpineMaterialComponentDestroySystem : DestroySystem<SpineMaterialComponent>
	{
		public override void Destroy(SpineMaterialComponent self)
		{
			self.Destroy();
		}
	}
	
	public class SpineMaterialComponent: Component
	{
		public static int ID_OutlineColor;
		
		protected const string ShaderOutlineNamePrefix = "Spine/Outline/";
		protected const string ShaderNormalNamePrefix = "Spine/";
		protected const string ShaderWithoutStandardVariantSuffix = "OutlineOnly";
		private static Color DefaultClr = new Color(1f, 1f, 0f, 1f);

		public static SpineMaterialComponent inst;
		
		public void Awake()
		{
			ID_OutlineColor = Shader.PropertyToID("_OutlineColor");
			inst = this;
		}

		public void Destroy()
		{
		}

		/// <summary>
		/// 设置spine材质为描边形
		/// </summary>
		/// <param name="mat"></param>
		public void SetOutlineMat(Material mat, Color clr)
		{
			string name = mat.shader.name;
			// A material that already uses an outline shader is left unchanged, including its
			// color.
			if (name.IndexOf(SpineMaterialComponent.ShaderOutlineNamePrefix, System.StringComparison.Ordinal) != -1)
			{
				return;
			}

			// Replace rewrites every occurrence, so "Spine/Skeleton" becomes
			// "Spine/Outline/Skeleton"; if no shader has that name, Shader.Find returns null.
			string newName = name.Replace(ShaderNormalNamePrefix, ShaderOutlineNamePrefix);
			mat.shader = Shader.Find(newName);
			mat.SetColor(ID_OutlineColor, clr);
		}

		/// <summary>
		/// 禁用描边
		/// </summary>
		/// <param name="mat"></param>
		public void DisableOutLine(Material mat)
		{
			string name = mat.shader.name;
			if (name.IndexOf(SpineMaterialComponent.ShaderOutlineNamePrefix, System.StringComparison.Ordinal) == -1)
			{
				return;
			}

			// The reverse mapping turns "Spine/Outline/Skeleton" back into "Spine/Skeleton"; the
			// outline color set earlier stays on the material.
			string newName = name.Replace(ShaderOutlineNamePrefix, ShaderNormalNamePrefix);
			mat.shader = Shader.Find(newName);
		}


	}
}
