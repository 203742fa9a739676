// Small working replacements of the Boo.Lang and UnityScript.Lang runtime services that the
// compiled UnityScript calls (neither runtime is served by NuGet): late binding by reflection,
// only the members the game's scripts use.
using System;
using System.Linq;
using System.Reflection;

namespace Boo.Lang
{
	[AttributeUsage(AttributeTargets.Method)]
	public class DuckTypedAttribute : Attribute
	{
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		private const BindingFlags AnyMember = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		public static string op_Addition(string lhs, object rhs)
		{
			return lhs + rhs;
		}

		public static object GetProperty(object target, string name)
		{
			FieldInfo field = target.GetType().GetField(name, AnyMember);
			return field != null ? field.GetValue(target) : target.GetType().GetProperty(name, AnyMember).GetValue(target);
		}

		public static void SetProperty(object target, string name, object value)
		{
			FieldInfo field = target.GetType().GetField(name, AnyMember);
			if (field != null)
			{
				field.SetValue(target, Coerce(value, field.FieldType));
			}
			else
			{
				PropertyInfo property = target.GetType().GetProperty(name, AnyMember);
				property.SetValue(target, Coerce(value, property.PropertyType));
			}
		}

		public static object Invoke(object target, string name, object[] args)
		{
			return InvokeMethod(target.GetType(), target, name, args);
		}

		/// <summary>
		/// Calls the method of that name and arity on the type, with the arguments converted to
		/// its parameter types; a null target calls a static method.
		/// </summary>
		internal static object InvokeMethod(Type type, object target, string name, object[] args)
		{
			MethodInfo method = type.GetMethods(AnyMember).First(m => m.Name == name && m.GetParameters().Length == args.Length);
			ParameterInfo[] parameters = method.GetParameters();
			object[] converted = args.Select((arg, i) => Coerce(arg, parameters[i].ParameterType)).ToArray();
			return method.Invoke(target, converted);
		}

		public static object InvokeBinaryOperator(string operatorName, object lhs, object rhs)
		{
			if (operatorName == "op_Addition" && (lhs is string || rhs is string))
			{
				return string.Concat(lhs, rhs);
			}
			if (IsNumber(lhs) && IsNumber(rhs))
			{
				double a = Convert.ToDouble(lhs);
				double b = Convert.ToDouble(rhs);
				return operatorName == "op_Addition" ? a + b : a * b;
			}
			Type operandType = IsNumber(lhs) ? rhs.GetType() : lhs.GetType();
			return InvokeMethod(operandType, null, operatorName, new object[] { lhs, rhs });
		}

		private static bool IsNumber(object value)
		{
			return value is IConvertible && !(value is string);
		}

		public static bool EqualityOperator(object lhs, object rhs)
		{
			return Equals(lhs, rhs);
		}

		public static object Coerce(object value, Type toType)
		{
			return value == null || toType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, toType);
		}
	}
}

namespace UnityScript.Lang
{
	public static class UnityRuntimeServices
	{
		/// <summary>
		/// As RuntimeServices.Invoke; a Type target calls that type's static method.
		/// </summary>
		public static object Invoke(object target, string name, object[] args, Type scriptBaseType)
		{
			return target is Type type
				? Boo.Lang.Runtime.RuntimeServices.InvokeMethod(type, null, name, args)
				: Boo.Lang.Runtime.RuntimeServices.Invoke(target, name, args);
		}
	}
}
