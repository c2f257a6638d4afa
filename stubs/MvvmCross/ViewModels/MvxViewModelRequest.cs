// Stand-in for MvvmCross 4 (MvvmCross.Core.ViewModels.MvxViewModelRequest): what ShowViewModel hands
// to the presenter: the view model type and its navigation parameters as strings by name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace MvvmCross.Core.ViewModels
{
    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType, IDictionary<string, string> parameterValues = null)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterValues ?? new Dictionary<string, string>();
        }

        public Type ViewModelType { get; set; }

        public IDictionary<string, string> ParameterValues { get; set; }

        /// <summary>
        /// The readable public properties of the object, each as its invariant-culture string
        /// (a dictionary of strings is taken as it is; null gives an empty dictionary).
        /// </summary>
        public static IDictionary<string, string> ToSimplePropertyDictionary(object parameterValuesObject)
        {
            var dictionary = parameterValuesObject as IDictionary<string, string>;
            if (dictionary != null)
                return new Dictionary<string, string>(dictionary);
            var result = new Dictionary<string, string>();
            if (parameterValuesObject == null)
                return result;
            foreach (var property in parameterValuesObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                    continue;
                var value = property.GetValue(parameterValuesObject);
                result[property.Name] = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return result;
        }
    }
}
