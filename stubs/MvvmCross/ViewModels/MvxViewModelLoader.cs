// Stand-in for MvvmCross 4 (MvvmCross.Core.ViewModels.MvxViewModelLoader): builds the view model of
// a request: IoC construction, then every public method named Init by convention, then Start().
// An Init parameter of a simple type (string, number, bool, enum, DateTime, Guid, nullable of
// these) takes the value of the same name; a single complex parameter is created and its
// properties are filled by name (missing names keep their defaults).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request);
    }

    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        /// <summary>
        /// No saved state is reloaded between Init and Start here, unlike the MvvmCross locator,
        /// which also calls the ReloadState methods when the request carries saved state.
        /// </summary>
        public virtual IMvxViewModel LoadViewModel(MvxViewModelRequest request)
        {
            var viewModel = (IMvxViewModel)Mvx.IocConstruct(request.ViewModelType);
            CallInit(viewModel, request.ParameterValues ?? new Dictionary<string, string>());
            viewModel.Start();
            return viewModel;
        }

        public static void CallInit(object viewModel, IDictionary<string, string> values)
        {
            var inits = viewModel.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == "Init" && !m.IsGenericMethodDefinition);
            foreach (var init in inits)
            {
                var parameters = init.GetParameters();
                object[] arguments;
                if (parameters.Length == 1 && !IsSimple(parameters[0].ParameterType))
                    arguments = new[] { Preenche(parameters[0].ParameterType, values) };
                else
                    arguments = parameters.Select(p => Valor(p, values)).ToArray();
                try
                {
                    init.Invoke(viewModel, arguments);
                }
                catch (TargetInvocationException exception)
                {
                    // An Init failure comes out as its own exception with its stack trace kept,
                    // unlike MvvmCross, which wraps view model lifecycle failures in an
                    // MvxException.
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                }
            }
        }

        private static object Preenche(Type type, IDictionary<string, string> values)
        {
            var instance = Activator.CreateInstance(type);
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                string text;
                if (property.CanWrite && IsSimple(property.PropertyType) && values.TryGetValue(property.Name, out text))
                    property.SetValue(instance, Converte(text, property.PropertyType));
            }
            return instance;
        }

        private static object Valor(ParameterInfo parameter, IDictionary<string, string> values)
        {
            string text;
            if (values.TryGetValue(parameter.Name, out text))
                return Converte(text, parameter.ParameterType);
            if (parameter.HasDefaultValue)
                return parameter.DefaultValue;
            return parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(Guid);
        }

        private static object Converte(string text, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (text == null)
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            var target = underlying ?? type;
            if (target == typeof(string))
                return text;
            if (underlying != null && text.Length == 0)
                return null;
            if (target.IsEnum)
                return Enum.Parse(target, text);
            if (target == typeof(Guid))
                return Guid.Parse(text);
            return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
        }
    }
}
