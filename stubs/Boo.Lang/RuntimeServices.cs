// Stand-in for Boo's runtime (Boo.Lang.dll), which no registry serves: a small working
// replacement of the late-bound operations that the UnityScript-era code of 001_part calls.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace Boo.Lang
{
	/// <summary>Boo's hashtable.</summary>
	[Serializable]
	public class Hash : Hashtable
	{
	}

	/// <summary>Marks a member whose values are late-bound.</summary>
	[AttributeUsage(AttributeTargets.All)]
	public class DuckTypedAttribute : Attribute
	{
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

		static bool IsNumber(object o) => o is int || o is float || o is double || o is long || o is short || o is byte || o is uint || o is ulong || o is decimal;

		public static object InvokeBinaryOperator(string operatorName, object lhs, object rhs)
		{
			if (IsNumber(lhs) && IsNumber(rhs))
			{
				// Boo widens: double over float over int, and int by int stays int.
				if (lhs is double || rhs is double || lhs is decimal || rhs is decimal)
				{
					return Arithmetic(operatorName, Convert.ToDouble(lhs), Convert.ToDouble(rhs), r => r);
				}
				if (lhs is float || rhs is float)
				{
					return Arithmetic(operatorName, Convert.ToSingle(lhs), Convert.ToSingle(rhs), r => (float)r);
				}
				long a = Convert.ToInt64(lhs), b = Convert.ToInt64(rhs);
				switch (operatorName)
				{
				case "op_Addition": return (int)(a + b);
				case "op_Subtraction": return (int)(a - b);
				case "op_Multiply": return (int)(a * b);
				case "op_Division": return (int)(a / b);
				case "op_Modulus": return (int)(a % b);
				}
				return Arithmetic(operatorName, a, b, r => r);
			}
			return InvokeOperatorMethod(operatorName, new object[] { lhs, rhs });
		}

		static object Arithmetic(string operatorName, double a, double b, Func<double, object> box)
		{
			switch (operatorName)
			{
			case "op_Addition": return box(a + b);
			case "op_Subtraction": return box(a - b);
			case "op_Multiply": return box(a * b);
			case "op_Division": return box(a / b);
			case "op_Modulus": return box(a % b);
			case "op_GreaterThan": return a > b;
			case "op_LessThan": return a < b;
			case "op_GreaterThanOrEqual": return a >= b;
			case "op_LessThanOrEqual": return a <= b;
			case "op_Equality": return a == b;
			case "op_Inequality": return a != b;
			}
			throw new MissingMethodException("operator", operatorName);
		}

		public static object InvokeUnaryOperator(string operatorName, object operand)
		{
			if (operatorName == "op_UnaryNegation" && IsNumber(operand))
			{
				return InvokeBinaryOperator("op_Subtraction", Convert.ChangeType(0, operand.GetType()), operand);
			}
			return InvokeOperatorMethod(operatorName, new object[] { operand });
		}

		/// <summary>Calls a user-defined operator declared by one of the operands' types.</summary>
		static object InvokeOperatorMethod(string operatorName, object[] operands)
		{
			foreach (object owner in operands.Where(o => o != null))
			{
				foreach (MethodInfo method in owner.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => m.Name == operatorName))
				{
					ParameterInfo[] parameters = method.GetParameters();
					if (parameters.Length == operands.Length && Enumerable.Range(0, operands.Length).All(i => Fits(operands[i], parameters[i].ParameterType)))
					{
						return method.Invoke(null, Enumerable.Range(0, operands.Length).Select(i => Coerce(operands[i], parameters[i].ParameterType)).ToArray());
					}
				}
			}
			throw new MissingMethodException(operands[0]?.GetType().Name ?? "null", operatorName);
		}

		internal static bool Fits(object value, Type type) => value == null ? !type.IsValueType : type.IsInstanceOfType(value) || (IsNumber(value) && type.IsPrimitive);

		public static float UnboxSingle(object value) => Convert.ToSingle(value);

		public static double UnboxDouble(object value) => Convert.ToDouble(value);

		public static int UnboxInt32(object value) => Convert.ToInt32(value);

		public static bool ToBool(object value)
		{
			if (value == null)
			{
				return false;
			}
			if (value is bool b)
			{
				return b;
			}
			if (value is UnityEngine.Object unityObject)
			{
				return unityObject;
			}
			if (IsNumber(value))
			{
				return Convert.ToDouble(value) != 0;
			}
			return true;
		}

		public static bool EqualityOperator(object lhs, object rhs)
		{
			// A destroyed Unity object equals null.
			if ((lhs == null || lhs is UnityEngine.Object) && (rhs == null || rhs is UnityEngine.Object))
			{
				return (UnityEngine.Object)lhs == (UnityEngine.Object)rhs;
			}
			if (lhs == null || rhs == null)
			{
				return lhs == rhs;
			}
			if (IsNumber(lhs) && IsNumber(rhs))
			{
				return Convert.ToDouble(lhs) == Convert.ToDouble(rhs);
			}
			return lhs.Equals(rhs);
		}

		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value))
			{
				return value;
			}
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(toType))
			{
				return Convert.ChangeType(value, toType);
			}
			throw new InvalidCastException($"Cannot cast {value.GetType()} to {toType}");
		}

		/// <summary>Reads target[args[0]], or target.name[args[0]] when a name is given.</summary>
		public static object GetSlice(object target, string name, object[] args)
		{
			object container = string.IsNullOrEmpty(name) ? target : GetMember(target, name);
			return container is IDictionary dictionary ? dictionary[args[0]] : ((IList)container)[Convert.ToInt32(args[0])];
		}

		/// <summary>Writes the last argument into target[args[0]], or target.name[args[0]].</summary>
		public static object SetSlice(object target, string name, object[] args)
		{
			object container = string.IsNullOrEmpty(name) ? target : GetMember(target, name);
			object value = args[args.Length - 1];
			switch (container)
			{
			case IDictionary dictionary:
				dictionary[args[0]] = value;
				break;
			case System.Array array:
				array.SetValue(Coerce(value, array.GetType().GetElementType()), Convert.ToInt32(args[0]));
				break;
			default:
				((IList)container)[Convert.ToInt32(args[0])] = value;
				break;
			}
			return value;
		}

		internal static object GetMember(object target, string name)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				PropertyInfo property = type.GetProperty(name, Members | BindingFlags.DeclaredOnly);
				if (property != null && property.GetIndexParameters().Length == 0)
				{
					return property.GetValue(target);
				}
				FieldInfo field = type.GetField(name, Members | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					return field.GetValue(target);
				}
			}
			throw new MissingMemberException(target.GetType().Name, name);
		}

		public static object SetProperty(object target, string name, object value)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				PropertyInfo property = type.GetProperty(name, Members | BindingFlags.DeclaredOnly);
				if (property != null && property.CanWrite)
				{
					property.SetValue(target, Coerce(value, property.PropertyType));
					return value;
				}
				FieldInfo field = type.GetField(name, Members | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					field.SetValue(target, Coerce(value, field.FieldType));
					return value;
				}
			}
			throw new MissingMemberException(target.GetType().Name, name);
		}

		/// <summary>
		/// Only a Delegate can be called here, whereas Boo's own runtime also calls a target that
		/// implements its ICallable interface.
		/// </summary>
		public static object InvokeCallable(object target, object[] args) => ((Delegate)target).DynamicInvoke(args);
	}
}
