using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;

namespace TORTEZA.MailExaminerCommon
{
    /// <summary>
    /// Binds the types of a reader's saved state file: the reader's own types, the shared item
    /// types, and the plain values and generic collections that hold them. Any other type is
    /// refused, so a state file that was replaced or altered cannot make the formatter create it.
    /// </summary>
    public sealed class StateFileBinder : SerializationBinder
    {
        private readonly Assembly m_objReaderAssembly;

        public StateFileBinder(Assembly p_objReaderAssembly)
        {
            m_objReaderAssembly = p_objReaderAssembly;
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type objType = Type.GetType(typeName + ", " + assemblyName, false);
            if (objType == null || !IsStateType(objType))
            {
                throw new SerializationException("The state file holds a type that a reader's state does not: " + typeName);
            }
            return objType;
        }

        private bool IsStateType(Type p_objType)
        {
            if (p_objType.IsArray)
                return IsStateType(p_objType.GetElementType());
            if (p_objType.Assembly == m_objReaderAssembly || p_objType.Assembly == typeof(StateFileBinder).Assembly)
                return true;
            if (p_objType.IsGenericType)
            {
                // Lists and dictionaries, with their entries and default comparers.
                if (p_objType.Assembly != typeof(object).Assembly || p_objType.Namespace != "System.Collections.Generic")
                    return false;
                foreach (Type objArgument in p_objType.GetGenericArguments())
                {
                    if (!IsStateType(objArgument))
                        return false;
                }
                return true;
            }
            return p_objType.IsPrimitive || p_objType == typeof(string) || p_objType == typeof(Guid)
                || p_objType == typeof(DateTime) || p_objType == typeof(decimal) || p_objType == typeof(ArrayList);
        }
    }
}
