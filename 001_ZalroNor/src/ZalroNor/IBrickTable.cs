using System;
using System.Reflection;
using ZalroNor.Configuration;

namespace ZalroNor
{
    /// <summary>
    ///   Definition of brick execution table which resolves API function
    ///   descriptors to internal execution knowledge.
    /// </summary>
    public interface IBrickTable
    {
        /// <summary>
        ///   Resolves function name to runtime object info
        /// </summary>
        /// <param name="functionUniqueId">API function descriptor</param>
        /// <returns>Tuple of brick class type which implements the function,
        /// attribute type and method info pointing to the function.</returns>
        Tuple<Type, Type, MethodInfo> ResolveFunctionNameToExecutionInfos(string functionUniqueId);

        /// <summary>
        ///   В этом массиве содержаться названия кастов, <see cref="Tuple"/> из:
        ///    1) названия функции-каста на скрипте
        ///    2) названия функции-каста на конечном языке
        ///    3) названия класса-адаптера
        /// </summary>
        Tuple<string, string, string>[] Casts { get; }

        /// <summary>
        ///   Этот массив содержит в себе информацию, необходимую для создания
        ///   адаптеров API на конечном языке. Первое значение это ID интерфейса,
        ///   второе значение это интерфейс адаптера на конечном языке.
        /// </summary>
        BrickApi[] Apis { get; }

        /// <summary>
        /// Resolves interface type to type.
        /// </summary>
        /// <param name="apiInterface">API interface type.</param>
        /// <returns>Runtime type which implements the interface type.</returns>
        Type ResolveInterfaceToType(Type apiInterface);
    }
}
