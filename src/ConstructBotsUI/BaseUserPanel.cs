/*
 * Abstract component base whose subclasses must implement Back and Forward.
 */
using UnityEngine;


namespace ConstructBotsUI
{
	public abstract class BaseUserPanel : MonoBehaviour
	{
		public abstract void Back();
		
		public abstract void Forward();
	}
}
