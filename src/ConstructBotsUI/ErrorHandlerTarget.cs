/*
 * Empty marker component whose transform DisplayError uses as the error window parent when no
 * target is set.
 */
using UnityEngine;

namespace ConstructBotsUI
{
	public class ErrorHandlerTarget : MonoBehaviour
	{
	}
}
