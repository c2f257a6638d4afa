/*
 * Finds an object's key by reflection: GetCodigo scans the runtime properties of the concrete type
 * and returns the value of the first one marked with CodigoAttribute.
 */
using Dratevik.MobileFramework.Core.Modelo.POCO.Attributes;
using System;
using System.Reflection;

namespace Dratevik.MobileFramework.Core.Modelo.POCO
{
    public abstract class BasePOCO : IPOCO
    {
        public object GetCodigo()
        {
            // The order of GetRuntimeProperties is not fixed, so with two marked properties which
            // one wins is not defined.
            var propriedades = GetType().GetRuntimeProperties();
            foreach (var propriedade in propriedades)
            {
                var atributoCodigo = propriedade.GetCustomAttribute(typeof(CodigoAttribute)) as CodigoAttribute;
                if (atributoCodigo != null)
                    return propriedade.GetValue(this);
            }
            // With no marked property every DAO and service call that needs the key fails here.
            throw new Exception("O atributo código não foi definido");
        }
    }
}
