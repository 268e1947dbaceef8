/*
 * Reads the signature of one generic method once and then, from the types supplied for its inputs,
 * works out concrete types for its type parameters. The constructor indexes each place a type
 * parameter occurs: plain parameters, a params array, Func parameters, constructed parameters such
 * as IList<T>, and the return type. The public methods each take a FunctionAdapterInfo and gather
 * the candidates for each type parameter. Those candidates are the input types bound to it, the
 * type arguments pulled from constructed inputs and its interface entry. GetCommonBaseClass
 * reduces them to one type. The tables are only read after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ZalroNor.APIDefinition.Impl;
using ZalroNor.Util;
using CyroTix.Framework.Util;
using CyroTix.Toolkit.Util;

namespace CyroTix.Process.Lib.Brick.GenericBrick
{
    [Serializable]
    public class SimpleGenericHelper : IGenericCheck
    {
        /// <summary>
        /// Name of the type parameter when the method returns it bare, as T in T M&lt;T&gt;(...);
        /// stays null otherwise.
        /// </summary>
        readonly string _returnTypeGenericName;

        /// <summary>
        /// Return type when it is a constructed generic with a method type parameter among its
        /// direct arguments, as List&lt;T&gt;; null otherwise.
        /// </summary>
        readonly Type _genericReturnType;

        /// <summary>
        /// Per type parameter name, the input indices whose own type is that parameter: plain
        /// parameters, the params array position, and Func parameters whose result argument is that
        /// parameter.
        /// </summary>
        readonly Dictionary<string, List<int>> _genericParameterDefinitions;
        /// <summary>
        /// Per type parameter name, the first entry TypeUtil.GetInterfaces returns for it, or null
        /// when there is none; this value is appended to every candidate list.
        /// </summary>
        readonly Dictionary<string, Type> _genericParameterInterfaces;
        /// <summary>
        /// Input index to type parameter name, covering the same slots as
        /// _genericParameterDefinitions in the other direction.
        /// </summary>
        readonly Dictionary<int, string> _indexToType;

        /// <summary>
        /// Element type name of a params array whose element is a type parameter or a generic type
        /// with a generic parameter.
        /// </summary>
        readonly string _genericParamsArrayTypeName;

        /// <summary>
        /// Input index of that params array; inputs at this index and past it all count as its
        /// elements.
        /// </summary>
        readonly int? _genericParamsArrayPosition;

        /// <summary>
        /// Lambda number (0, 1, ... over Func parameters in parameter order) to a map from Func
        /// argument position to type parameter name; the result argument is left out and concrete
        /// arguments get no entry.
        /// </summary>
        readonly Dictionary<int, Dictionary<int, string>> _lambdaFunctionDictionary;

        /// <summary>
        /// Generic argument name to the (input index, argument position) pairs where it appears
        /// inside a constructed parameter; names of concrete arguments are recorded as well.
        /// </summary>
        readonly Dictionary<string, List<Tuple<int, int>>> _combinedGenericTypesContainedIn;
        /// <summary>
        /// Input index to the constructed parameter type, as IEnumerable&lt;T&gt; or
        /// Dictionary&lt;TKey, TValue&gt;.
        /// </summary>
        readonly Dictionary<int, Type> _combinedGenericTypes;

        /// <summary>
        /// Method type parameters in declaration order; GenerateFullGenericInformation resolves
        /// them in this order.
        /// </summary>
        readonly Type[] _genericDefs;

        /// <summary>
        /// Builds every lookup table in one pass over the parameters. Example: for M&lt;TS,
        /// TR&gt;(ctx, IEnumerable&lt;TS&gt; s, Func&lt;TS, TR&gt; f), s gets input index 0 and
        /// becomes _combinedGenericTypes[0] with TS recorded at (0, 0). f gets index 1, lambda 0
        /// maps argument 0 to TS, and TR is bound to index 1. The return type IEnumerable&lt;TR&gt;
        /// becomes _genericReturnType.
        /// </summary>
        public SimpleGenericHelper(MethodInfo info)
        {
            var methodParameters = info.GetParameters();
            var returnType = info.ReturnType;

            var genericDefs = info.GetGenericArguments();
            _genericDefs = genericDefs;
            _indexToType = new Dictionary<int, string>();

            _genericParameterDefinitions = new Dictionary<string, List<int>>();

            _lambdaFunctionDictionary = new Dictionary<int, Dictionary<int, string>>();

            _combinedGenericTypes = new Dictionary<int, Type>();
            _combinedGenericTypesContainedIn = new Dictionary<string, List<Tuple<int, int>>>();
            _genericParameterInterfaces = new Dictionary<string, Type>();
            // Each type parameter gets an entry in both name tables here first, so later lookups
            // by its name find a list even when no parameter uses it.
            foreach (var genericDef in genericDefs)
            {
                _genericParameterDefinitions.Add(genericDef.Name, new List<int>());
                var interfaceType = TypeUtil.GetInterfaces(genericDef);
                Type interfaceTypeToAdd = null;
                if (interfaceType.Any())
                {
                    interfaceTypeToAdd = interfaceType[0];
                }
                _genericParameterInterfaces.Add(genericDef.Name, interfaceTypeToAdd);
            }

            foreach (var methodParameter in methodParameters)
            {
                // Input indices are parameter position minus one, so the parameter at position 1
                // is InputTypes[0] and the first declared parameter would map to -1.
                if (genericDefs.Contains(methodParameter.ParameterType))
                {
                    _genericParameterDefinitions[methodParameter.ParameterType.Name].Add(methodParameter.Position - 1);
                    _indexToType.Add(methodParameter.Position - 1, methodParameter.ParameterType.Name);
                }

                // A params array is registered by its element type: as a plain binding when the
                // element is a type parameter, or as a constructed entry when the element is a
                // generic type built on one.
                if (TypeUtil.GetCustomAttribute(methodParameter, typeof (ParamArrayAttribute), false) != null)
                {
                    var arrayType = methodParameter.ParameterType.GetElementType();
                    if (genericDefs.Contains(arrayType))
                    {
                        _genericParamsArrayTypeName = arrayType.Name;
                        _genericParamsArrayPosition = methodParameter.Position - 1;
                        _genericParameterDefinitions[arrayType.Name].Add(methodParameter.Position - 1);
                        _indexToType.Add(methodParameter.Position - 1, arrayType.Name);
                    }
                    else if (methodParameter.ParameterType.ContainsGenericParameters)
                    {
                        _genericParamsArrayTypeName = arrayType.Name;
                        _genericParamsArrayPosition = methodParameter.Position - 1;
                        if (arrayType.IsGenericType)
                        {
                            if (arrayType.GenericTypeArguments.Any(x => genericDefs.Contains(x)))
                            {
                                _combinedGenericTypes.Add(methodParameter.Position - 1, arrayType);

                                var index = 0;
                                foreach (var item in arrayType.GenericTypeArguments)
                                {
                                    if (!_combinedGenericTypesContainedIn.ContainsKey(item.Name))
                                    {
                                        _combinedGenericTypesContainedIn.Add(item.Name, new List<Tuple<int, int>>());
                                    }
                                    _combinedGenericTypesContainedIn[item.Name].Add(new Tuple<int, int>(methodParameter.Position - 1, index));
                                    index++;
                                }
                            }
                        }
                    }
                }

                // Func parameters are recognised by their generic definition name beginning with
                // Func, and the else below keeps them out of the constructed-type tables.
                if (methodParameter.ParameterType.IsGenericType &&
                    methodParameter.ParameterType.GetGenericTypeDefinition().Name.StartsWith("Func"))
                {
                    // Lambda numbers count Func parameters only, so the second Func gets 1
                    // whatever its parameter position.
                    var nextLambdaIndex = _lambdaFunctionDictionary.Keys.Count;
                    var lambdaMainIndexToType = new Dictionary<int, string>();
                    var lambdaGenericArguments = GetGenericArgumentsOrArrayType(methodParameter.ParameterType);
                    // The last generic argument is the Func result and is handled separately
                    // below.
                    for (var i = 0; i < lambdaGenericArguments.Length - 1; i++)
                    {
                        if (!genericDefs.Contains(lambdaGenericArguments[i]))
                        {
                            continue;
                        }
                        lambdaMainIndexToType.Add(i, lambdaGenericArguments[i].Name);
                    }

                    // When the Func result is a type parameter, the input type given for this slot
                    // is read as that result type and binds the parameter.
                    if (genericDefs.Contains(lambdaGenericArguments.Last()))
                    {
                        _genericParameterDefinitions[lambdaGenericArguments.Last().Name].Add(methodParameter.Position - 1);
                        _indexToType.Add(methodParameter.Position - 1, lambdaGenericArguments.Last().Name);
                    }

                    _lambdaFunctionDictionary.Add(nextLambdaIndex, lambdaMainIndexToType);
                }
                else if (methodParameter.ParameterType.IsGenericType)
                {
                    // Only direct type arguments are checked, so a nested case such as
                    // IList<List<T>> is not recorded.
                    if (methodParameter.ParameterType.GenericTypeArguments.Any(x => genericDefs.Contains(x)))
                    {
                        _combinedGenericTypes.Add(methodParameter.Position - 1, methodParameter.ParameterType);

                        var index = 0;
                        foreach (var item in methodParameter.ParameterType.GenericTypeArguments)
                        {
                            if (!_combinedGenericTypesContainedIn.ContainsKey(item.Name))
                            {
                                _combinedGenericTypesContainedIn.Add(item.Name, new List<Tuple<int, int>>());
                            }
                            _combinedGenericTypesContainedIn[item.Name].Add(new Tuple<int, int>(methodParameter.Position - 1, index));
                            index++;
                        }
                    }
                } 
            }

            if (_genericParameterDefinitions.Keys.Contains(returnType.Name))
            {
                _returnTypeGenericName = returnType.Name;
            }

            if (returnType.IsGenericType && returnType.GenericTypeArguments.Any(x => genericDefs.Contains(x)))
            {
                _genericReturnType = returnType;
            }
        }

        /// <summary>
        /// Returns true only for a constructed-parameter slot whose input matches the generic
        /// definition and none of whose type parameters has another bound input already set. Every
        /// other case returns null, including plain type parameter slots, and false is never
        /// returned. InputTypes must hold a non-null entry at index for constructed slots.
        /// </summary>
        public bool? CheckInput(FunctionAdapterInfo info, int? index = null)
        {
            if (!index.HasValue || 
                !_indexToType.ContainsKey(index.Value) && !_combinedGenericTypes.ContainsKey(index.Value))
            {
                return null;
            }

            if (_combinedGenericTypes.ContainsKey(index.Value))
            {
                var combinedGenericType = _combinedGenericTypes[index.Value];
                var inputType = info.InputTypes[index.Value];
                // A non-generic input such as int[] is replaced by its implemented interface with
                // the same definition, e.g. IEnumerable<int> for an IEnumerable<T> slot; with none
                // the slot yields null.
                if (!inputType.IsGenericType)
                {
                    var baseType = combinedGenericType.GetGenericTypeDefinition();
                    var interf = inputType.GetTypeInfo().ImplementedInterfaces.FirstOrDefault(n => n.IsGenericType && n.GetGenericTypeDefinition() == baseType);
                    if (interf == null)
                    {
                        return null;
                    }
                    inputType = interf;
                }
                // The substitution above comes first because IsAssignableFromForGenericTypes calls
                // GetGenericTypeDefinition on the source, which needs a generic type.
                if (!IsAssignableFromForGenericTypes(combinedGenericType, inputType))
                {
                    return null;
                }

                var allOtherInfosSet = true;

                foreach (var g in combinedGenericType.GenericTypeArguments)
                {
                    if (g.IsGenericParameter)
                    {
                        // Example: for M<T>(ctx, T a, IEnumerable<T> b) with InputTypes [int,
                        // List<int>] and index 1, slot 0 is bound to T and already set, so the
                        // result is null.
                        if (_genericParameterDefinitions[g.Name].Any(n => info.InputTypes.Count > n && info.InputTypes[n] != null && n != index))
                        {
                            allOtherInfosSet = false;
                        }
                    }    
                }
                if (allOtherInfosSet)
                {
                    return true;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares generic definitions only, ignoring type arguments: either the definitions are
        /// equal or TypeUtil.GetInterfaces lists a generic interface of source with the target's
        /// definition. Both types must be generic.
        /// </summary>
        private bool IsAssignableFromForGenericTypes(Type target, Type source)
        {
            var targetGenType = target.GetGenericTypeDefinition();
            var sourceGenType = source.GetGenericTypeDefinition();
            if (targetGenType == sourceGenType)
            {
                return true;
            }

            if (TypeUtil.GetInterfaces(source).Any(n => n.IsGenericType && n.GetGenericTypeDefinition() == targetGenType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works out the expected type for one input slot. A plain type parameter slot gets the
        /// common base of all candidates for that parameter. A constructed slot is rebuilt from its
        /// definition, with each type parameter argument replaced by such a common base. Any other
        /// slot gives null.
        /// </summary>
        public Type GetArgumentType(FunctionAdapterInfo info, int index)
        {
            // Indices at or past the params array position are folded onto it, so extra params
            // inputs resolve like the array element.
            if (_genericParamsArrayPosition != null && index >= _genericParamsArrayPosition.GetValueOrDefault())
            {
                index = _genericParamsArrayPosition.Value;
            }
            if (_indexToType.ContainsKey(index))
            {
                var strGenericArg = _indexToType[index];
                var genericArguments = _genericParameterDefinitions[strGenericArg];
                var resultList = info.InputTypes.Where((n, i) => genericArguments.Contains(i)).ToList();

                // Example: for M<T>(ctx, T a, params T[] rest) with InputTypes [int, int, long],
                // indices 0 and 1 give int, int. Skip(2) adds long, and the interface entry,
                // possibly null, is appended before the common base is taken.
                if (_genericParamsArrayPosition != null && _genericParamsArrayTypeName == strGenericArg)
                {
                    resultList.AddRange(info.InputTypes.Skip(_genericParamsArrayPosition.Value + 1));
                }
                if (_combinedGenericTypesContainedIn.ContainsKey(strGenericArg))
                {
                    foreach (var type in _combinedGenericTypesContainedIn[strGenericArg])
                    {
                        // Constructed inputs contribute the type argument at the recorded
                        // position; slots past the list, null slots and inputs typed exactly as
                        // object add nothing.
                        if (info.InputTypes.Count <= type.Item1) continue;
                        var curInputType = info.InputTypes[type.Item1];
                        if (curInputType == null) continue;
                        if (curInputType == typeof (object)) continue;
                        var resultingArg = GetGenericArgumentsfromInput(curInputType, _combinedGenericTypes[type.Item1])[type.Item2];
                        resultList.Add(resultingArg);
                    }
                }

                //using generic parameter interfaces
                resultList.Add(_genericParameterInterfaces[strGenericArg]);

                return CyroTix.Toolkit.Util.Util.GetCommonBaseClass(resultList.ToArray());
            }
            if (_combinedGenericTypes.ContainsKey(index))
            {
                var genericType = _combinedGenericTypes[index].GetGenericTypeDefinition();
                var typeParams = new List<Type>();
                foreach (var type in _combinedGenericTypes[index].GenericTypeArguments)
                {
                    if (!type.IsGenericParameter)
                    {
                        typeParams.Add(type);
                    }
                    else
                    {
                        var genericArguments = _genericParameterDefinitions[type.Name];
                        var resultList = info.InputTypes.Where((n, i) => genericArguments.Contains(i)).ToList();
                        if (_genericParamsArrayPosition != null && _genericParamsArrayTypeName == type.Name)
                        {
                            resultList.AddRange(info.InputTypes.Skip(_genericParamsArrayPosition.Value + 1));
                        }

                        if (_combinedGenericTypesContainedIn.ContainsKey(type.Name))
                        {
                            foreach (var indexType in _combinedGenericTypesContainedIn[type.Name])
                            {
                                if (info.InputTypes.Count <= indexType.Item1) continue;
                                var curInputType = info.InputTypes[indexType.Item1];
                                if (curInputType == null) continue;
                                if (curInputType == typeof (object)) continue;
                                var args = GetGenericArgumentsfromInput(curInputType, _combinedGenericTypes[indexType.Item1]);
                                // An input lacking the required generic definition yields an empty
                                // array, which this length check skips.
                                if (args.Length <= indexType.Item2)
                                {
                                    continue;
                                }
                                var resultingArg = args[indexType.Item2];
                                resultList.Add(resultingArg);
                            }
                        }
                        //using generic parameter interfaces
                        resultList.Add(_genericParameterInterfaces[type.Name]);
                        var newBaseType = CyroTix.Toolkit.Util.Util.GetCommonBaseClass(resultList.ToArray());
                        typeParams.Add(newBaseType);
                    }
                }

                // Example: an IDictionary<string, T> slot keeps string and puts T's common base in
                // the second argument.
                return genericType.MakeGenericType(typeParams.ToArray());
            }
            return null;
        }

        /// <summary>
        /// Computes the type for one argument of one Func parameter, gathered the same way as for a
        /// plain slot. LambdaParameterIndex picks the lambda by its number and LambdaArgumentIndex
        /// the argument position, which must map to a type parameter or the inner indexer throws
        /// KeyNotFoundException. Returns null when no definition is given or the lambda number is
        /// unknown.
        /// </summary>
        public Type GetLambdaReturnType(FunctionAdapterInfo info,
            LambdaArgumentDefinition argumentDefinition = null)
        {
            if (argumentDefinition == null)
            {
                return null;
            }
            if (_lambdaFunctionDictionary.ContainsKey(argumentDefinition.LambdaParameterIndex))
            {
                var strGenericArg = _lambdaFunctionDictionary[argumentDefinition.LambdaParameterIndex][argumentDefinition.LambdaArgumentIndex];
                var genericParameterIndex =
                    _genericParameterDefinitions[strGenericArg];
                var resultList = info.InputTypes.Where((n, i) => genericParameterIndex.Contains(i)).ToList();

                if (_genericParamsArrayPosition != null && _genericParamsArrayTypeName == strGenericArg)
                {
                    resultList.AddRange(info.InputTypes.Skip(_genericParamsArrayPosition.Value + 1));
                }
                if (_combinedGenericTypesContainedIn.ContainsKey(strGenericArg))
                {
                    foreach (var type in _combinedGenericTypesContainedIn[strGenericArg])
                    {
                        if (info.InputTypes.Count <= type.Item1) continue;
                        var curInputType = info.InputTypes[type.Item1];
                        if (curInputType == null) continue;
                        if (curInputType == typeof (object)) continue;
                        var resultingArg = GetGenericArgumentsfromInput(curInputType, _combinedGenericTypes[type.Item1])[type.Item2];
                        resultList.Add(resultingArg);
                    }
                }

                //using generic parameter interfaces
                resultList.Add(_genericParameterInterfaces[strGenericArg]);

                return CyroTix.Toolkit.Util.Util.GetCommonBaseClass(resultList.ToArray());
            }

            return null;
        }

        /// <summary>
        /// Works out the method's result type. A constructed return is rebuilt with each type
        /// parameter argument replaced by the common base of its candidates, and a bare type
        /// parameter return gets that common base directly. Any other return type gives null.
        /// </summary>
        public Type CheckOutput(FunctionAdapterInfo info)
        {
            if (_genericReturnType != null)
            {
                var genericArguments = GetGenericArgumentsOrArrayType(_genericReturnType);
                var typeParams = new List<Type>();
                foreach (var type in genericArguments)
                {
                    // Arguments are classed by name against the type parameter table; names not in
                    // it are kept unchanged.
                    if (!_genericParameterDefinitions.ContainsKey(type.Name))
                    {
                        typeParams.Add(type);
                    }
                    else
                    {
                        // With the constructor example and InputTypes [List<int>, string], TR is
                        // bound to slot 1, so the result is IEnumerable<X>, X being the common
                        // base of string and TR's interface entry.
                        var commonType = CyroTix.Toolkit.Util.Util.GetCommonBaseClass(GenericInputTypes(info, type.Name).ToArray());
                        typeParams.Add(commonType);
                    }
                }

                return _genericReturnType.GetGenericTypeDefinition().MakeGenericType(typeParams.ToArray());
            }

            var genericTypeNames = new List<Type>();
            if (!string.IsNullOrEmpty(_returnTypeGenericName))
            {

                genericTypeNames.AddRange(GenericInputTypes(info, _returnTypeGenericName));
            }

            // GenericInputTypes always appends the interface entry, so this list is empty only
            // when the return is not a bare type parameter.
            if (!genericTypeNames.Any())
            {
                return null;
            }
            return CyroTix.Toolkit.Util.Util.GetCommonBaseClass(genericTypeNames.ToArray());
        }

        /// <summary>
        /// Collects every candidate for one type parameter: inputs at its bound indices, extra
        /// params inputs past the array position, type arguments pulled from constructed inputs,
        /// and its interface entry. The name must be a key of _genericParameterDefinitions.
        /// </summary>
        private List<Type> GenericInputTypes(FunctionAdapterInfo info, string genericTypeName)
        {
            var genericArguments = _genericParameterDefinitions[genericTypeName];
            var resultList = info.InputTypes.Where((n, i) => genericArguments.Contains(i)).ToList();
            if (_genericParamsArrayPosition != null && _genericParamsArrayTypeName == genericTypeName)
            {
                resultList.AddRange(info.InputTypes.Skip(_genericParamsArrayPosition.Value + 1));
            }
            if (_combinedGenericTypesContainedIn.ContainsKey(genericTypeName))
            {
                foreach (var type in _combinedGenericTypesContainedIn[genericTypeName])
                {
                    if (info.InputTypes.Count <= type.Item1) continue;
                    var curInputType = info.InputTypes[type.Item1];
                    if (curInputType == null) continue;
                    if (curInputType == typeof (object)) continue;
                    var resultingArg = GetGenericArgumentsfromInput(curInputType, _combinedGenericTypes[type.Item1])[type.Item2];
                    resultList.Add(resultingArg);
                }
            }

            //using generic parameter interfaces
            resultList.Add(_genericParameterInterfaces[genericTypeName]);

            return resultList;
        }

        /// <summary>
        /// Fills the caller's maps in two passes. First each type parameter gets one common type,
        /// stored in typeSettings by name, in indexSettings by each bound index, and in paramsType
        /// for the params element. The second pass closes each constructed slot with those types
        /// and needs typeSettings complete for every type parameter. Always returns true.
        /// </summary>
        public bool GenerateFullGenericInformation(FunctionAdapterInfo info, ref Dictionary<string, Type> typeSettings,
            ref Dictionary<int, Type> indexSettings, ref Type paramsType)
        {
            foreach (var genericDef in _genericDefs)
            {
                var genericArguments = _genericParameterDefinitions[genericDef.Name];
                var resultList = info.InputTypes.Where((n, i) => genericArguments.Contains(i)).ToList();

                if (_genericParamsArrayPosition != null && _genericParamsArrayTypeName == genericDef.Name)
                {
                    resultList.AddRange(info.InputTypes.Skip(_genericParamsArrayPosition.Value + 1));
                }
                if (_combinedGenericTypesContainedIn.ContainsKey(genericDef.Name))
                {
                    foreach (var indexType in _combinedGenericTypesContainedIn[genericDef.Name])
                    {
                        if (info.InputTypes.Count <= indexType.Item1) continue;
                        var curInputType = info.InputTypes[indexType.Item1];
                        if (curInputType == null) continue;
                        if (curInputType == typeof (object)) continue;
                        var resultingArg = GetGenericArgumentsfromInput(curInputType, _combinedGenericTypes[indexType.Item1])[indexType.Item2];
                        resultList.Add(resultingArg);
                    }
                }

                //using generic parameter interfaces
                resultList.Add(_genericParameterInterfaces[genericDef.Name]);
                var commonBaseClass = CyroTix.Toolkit.Util.Util.GetCommonBaseClass(
resultList.ToArray());
                if (_genericParamsArrayPosition != null && _genericParamsArrayTypeName == genericDef.Name)
                {
                    paramsType = commonBaseClass;
                }

                foreach (var postion in genericArguments)
                {
                    // Dictionary.Add throws ArgumentException on an existing key, so indexSettings
                    // and typeSettings must start without these indices and names.
                    indexSettings.Add(postion, commonBaseClass);
                }
                typeSettings.Add(genericDef.Name, commonBaseClass);
            }

            foreach (var combinedType in _combinedGenericTypes.Keys)
            {
                var genericType = _combinedGenericTypes[combinedType].GetGenericTypeDefinition();
                var typeParams = new List<Type>();
                foreach (var type in _combinedGenericTypes[combinedType].GenericTypeArguments)
                {
                    if (!type.IsGenericParameter)
                    {
                        typeParams.Add(type);
                    }
                    else
                    {
                        typeParams.Add(typeSettings[type.Name]);
                    }
                }

                var combinedGenericType = genericType.MakeGenericType(typeParams.ToArray());
                // An index already present, from the caller or the first pass, keeps its value.
                if (!indexSettings.ContainsKey(combinedType))
                {
                    indexSettings.Add(combinedType, combinedGenericType);
                }
            }

            return true;
        }

        /// <summary>
        /// Gives the element type for an array, otherwise the generic arguments from TypeUtil; used
        /// for Func parameters and the generic return type.
        /// </summary>
        private static Type[] GetGenericArgumentsOrArrayType(Type inputType)
        {
            if (inputType.IsArray)
            {
                return new[] {inputType.GetElementType()};
            }
            return TypeUtil.GetGenericArguments(inputType);
        }

        /// <summary>
        /// Returns the type arguments of the first generic type, among the input's implemented
        /// interfaces and then the input itself, that has requiredType's definition. The result is
        /// an empty array when none matches. Example: Dictionary&lt;string, int&gt; against
        /// IDictionary&lt;TKey, TValue&gt; yields [string, int].
        /// </summary>
        private static Type[] GetGenericArgumentsfromInput(Type inputType, Type requiredType)
        {
            var allInputImplInterfaces = inputType.GetTypeInfo().ImplementedInterfaces.ToList();
            // The input is appended last so that an interface input such as IEnumerable<int>,
            // which does not list itself among its interfaces, can still match.
            allInputImplInterfaces.Add(inputType);
            var baseType = requiredType.GetGenericTypeDefinition();
            var interfaceType =
                allInputImplInterfaces.FirstOrDefault(n => n.IsGenericType && n.GetGenericTypeDefinition() == baseType);
            if (interfaceType == null)
            {
                return new Type[0];
            }
            return TypeUtil.GetGenericArguments(interfaceType);
        }
    }
}
