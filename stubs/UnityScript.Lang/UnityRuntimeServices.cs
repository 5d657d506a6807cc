// Stand-in for UnityScript's runtime (UnityScript.Lang.dll), which no registry serves: a small
// working replacement of the members that the UnityScript-era code of 001_part calls.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Boo.Lang.Runtime;

namespace UnityScript.Lang
{
	/// <summary>UnityScript's growable array.</summary>
	[Serializable]
	public class Array : ArrayList
	{
		public Array()
		{
		}

		public Array(IEnumerable items)
		{
			foreach (object item in items)
			{
				Add(item);
			}
		}

		public int length => Count;

		public int push(object value) => Add(value) + 1;

		/// <summary>Removes every element equal to value.</summary>
		public void remove(object value)
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				if (RuntimeServices.EqualityOperator(this[i], value))
				{
					RemoveAt(i);
				}
			}
		}
	}

	public static class UnityRuntimeServices
	{
		public static object GetProperty(object target, string name)
		{
			if (target is System.Array array && name == "length")
			{
				return array.Length;
			}
			return RuntimeServices.GetMember(target, name);
		}

		/// <summary>
		/// Calls an instance method, or a static one when the target is a Type, choosing the
		/// overload that the runtime argument types fit best.
		/// </summary>
		public static object Invoke(object target, string name, object[] args, Type scriptBaseType)
		{
			Type type = target as Type;
			BindingFlags flags = BindingFlags.Public | (type != null ? BindingFlags.Static : BindingFlags.Instance);
			type ??= target.GetType();
			MethodInfo best = null;
			int bestScore = -1;
			foreach (MethodInfo method in type.GetMethods(flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition))
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length != args.Length)
				{
					continue;
				}
				int score = 0;
				for (int i = 0; i < args.Length && score >= 0; i++)
				{
					score += Fit(args[i], parameters[i].ParameterType);
				}
				if (score > bestScore)
				{
					best = method;
					bestScore = score;
				}
			}
			if (best == null)
			{
				throw new MissingMethodException(type.Name, name);
			}
			ParameterInfo[] chosen = best.GetParameters();
			object[] converted = args.Select((arg, i) => RuntimeServices.Coerce(arg, chosen[i].ParameterType)).ToArray();
			return best.Invoke(best.IsStatic ? null : target, converted);
		}

		/// <summary>How well a value fits a parameter: exact 3, assignable 2, numeric 1, else never.</summary>
		static int Fit(object value, Type parameterType)
		{
			if (!RuntimeServices.Fits(value, parameterType))
			{
				return -1000;
			}
			if (value?.GetType() == parameterType)
			{
				return 3;
			}
			return value == null || parameterType.IsInstanceOfType(value) ? 2 : 1;
		}

		public static IEnumerator GetEnumerator(object target) => ((IEnumerable)target).GetEnumerator();

		/// <summary>Writes an altered loop variable back; reference elements need nothing.</summary>
		public static void Update(IEnumerator enumerator, object newValue)
		{
		}

		public static void PropagateValueTypeChanges(ValueTypeChange[] changes)
		{
			foreach (ValueTypeChange change in changes)
			{
				change.Propagate();
			}
		}

		public abstract class ValueTypeChange
		{
			public abstract void Propagate();
		}

		/// <summary>Writes a changed value-type member back into its target.</summary>
		public class MemberValueTypeChange : ValueTypeChange
		{
			readonly object target;
			readonly string member;
			readonly object value;

			public MemberValueTypeChange(object target, string member, object value)
			{
				this.target = target;
				this.member = member;
				this.value = value;
			}

			public override void Propagate()
			{
				if (value != null && value.GetType().IsValueType)
				{
					RuntimeServices.SetProperty(target, member, value);
				}
			}
		}
	}
}
