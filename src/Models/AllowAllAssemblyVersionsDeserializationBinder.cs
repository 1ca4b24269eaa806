/*
 * Resolves type names during binary deserialization even when the assembly version recorded in the
 * stream no longer matches. BindToType removes the assembly details nested inside a generic type
 * name, then tries to resolve the bare name, then the name qualified with the running assembly,
 * then the name qualified with the assembly named in the stream.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace Dchecker.Models
{
    /// <summary>
    /// 構造体、列挙型がバージョンアップで変更されてもバイナリデシリアライズできるようにするための処理(Fxcopに引っかからないようにするため 1条件)
    /// </summary>
    sealed class AllowAllAssemblyVersionsDeserializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            string exeAssembly = Assembly.GetExecutingAssembly().FullName;

            // 注意 : バージョンが違っていても読み込んだ型を返さなければダメ！

            // The following line of code returns the type.
            int lb;
            // Each pass cuts the text from a comma up to the next ']', so "List`1[[Foo, Asm,
            // Version=1.0]]" becomes "List`1[[Foo]]".
            for (lb = typeName.IndexOf('['); lb >= 0; lb = typeName.IndexOf('[', lb)) { 
               lb = typeName.IndexOf(',',lb);
               if (lb < 0) break; // an array's brackets hold no assembly name
               int rb = typeName.IndexOf(']',lb);
               typeName = typeName.Remove(lb, rb - lb);
            }
            // With false as the second argument, a name that cannot be resolved gives null, which
            // leads on to the qualified attempts below.
            Type typeToDeserialize = Type.GetType(typeName, false);
            if (null == typeToDeserialize)
            {
                typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, exeAssembly));
                if (null == typeToDeserialize)
                {
                    typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));                
                }
            }
            return typeToDeserialize;
        }
    }
}
