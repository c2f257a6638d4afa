/*
 * Marks the property whose value BasePOCO.GetCodigo returns as the object's key.
 */
using System;

namespace Dratevik.MobileFramework.Core.Modelo.POCO.Attributes
{

    [AttributeUsage(AttributeTargets.Property)]
    public class CodigoAttribute : Attribute
    {
    }
}
