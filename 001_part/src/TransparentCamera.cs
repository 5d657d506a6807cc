/*
 * Makes the attached Camera render with the assigned replacement shader from Start onward.
 */
using System;
using UnityEngine;

[Serializable]
public class TransparentCamera : MonoBehaviour
{
	public Shader replacementShader;
	
	public virtual void Start()
	{
		((Camera)this.GetComponent(typeof(Camera))).SetReplacementShader(this.replacementShader, string.Empty);
	}
	
	public virtual void Update()
	{
	}
}
