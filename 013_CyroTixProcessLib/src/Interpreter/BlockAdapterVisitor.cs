/*
 * Evaluates a rule's block tree by recursion and returns the value of the root block. ExecuteRule
 * creates one visitor per run, and InnerVisitAndEvaluate picks a handler by block kind; each
 * handler evaluates its children through VisitAndEvaluate. A call is resolved to a MethodInfo
 * through a brick definition or the script resolver, its arguments are evaluated, cast and packed
 * with the context first, and then it is invoked. Let, using and lambda bodies share
 * ScriptInterpreter.ScopeStack and push a scope before their body runs. When the install's
 * debugger reports debug mode, each evaluated block is passed to the debugger with its position
 * id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ZalroNor;
using ZalroNor.APIDefinition.Impl;
using ZalroNor.Compiler;
using ZalroNor.Configuration;
using ZalroNor.Context;
using ZalroNor.Context.Impl;
using ZalroNor.Debugger;
using ZalroNor.Model;
using ZalroNor.Model.Impl;
using ZalroNor.Util;
using CyroTix.Framework.Control;
using CyroTix.Framework.ControlFlow;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Reflection;
using CyroTix.Framework.Reflection.Caching;
using CyroTix.Framework.Session;
using CyroTix.Framework.TypeHelpers;
using CyroTix.Framework.Unity;
using CyroTix.Framework.Util;
using CyroTix.Process.Lib.Brick;
using CyroTix.Process.Lib.Brick.GenericBrick;
using CyroTix.Process.Lib.Brick.Impl;
using CyroTix.Process.Lib.Compiler;
using CyroTix.Process.Lib.Compiler.SpecialApiDefinitions;
using CyroTix.Process.Lib.Interpreter.Blocks;
using CyroTix.Process.Lib.Language;
using CyroTix.Process.Lib.Language.Constraint.Impl;
using CyroTix.Toolkit.Consts;

namespace CyroTix.Process.Lib.Interpreter
{
    public class BlockAdapterVisitor
    {
        /// <summary>
        /// Shared cast table: it decides whether an evaluated argument must be converted to its
        /// parameter type, and it supplies the name of the cast function to resolve.
        /// </summary>
        private static readonly CastConstraint Casts = new CastConstraint();

        /// <summary>
        /// Open generic handles for Func0 to Func3, looked up once by name.
        /// VisitAndEvaluateLambdaArgument closes one of them over the lambda's result and parameter
        /// types.
        /// </summary>
        private static readonly MethodInfo Func0Info = TypeUtil.GetMethod(typeof(BlockAdapterVisitor), "Func0", null, false, false,
            false, true);

        private static readonly MethodInfo Func1Info = TypeUtil.GetMethod(typeof(BlockAdapterVisitor), "Func1", null, false, false,
            false, true);

        private static readonly MethodInfo Func2Info = TypeUtil.GetMethod(typeof(BlockAdapterVisitor), "Func2", null, false, false,
            false, true);

        private static readonly MethodInfo Func3Info = TypeUtil.GetMethod(typeof(BlockAdapterVisitor), "Func3", null, false, false,
            false, true);

        /// <summary>
        /// Maps each block to its position id, used to report
        /// the current block to the debugger
        /// </summary>
        private Dictionary<BlockAdapter, int> _positionData;
        
        /// <summary>
        /// Used to look up the app runtime whose debugger receives the debug checks.
        /// </summary>
        private readonly string _installId;
        /// <summary>
        /// Never null after construction, because a null rule id becomes an empty string; it is
        /// sent to the debugger as the script id.
        /// </summary>
        private readonly string _ruleId;
        /// <summary>
        /// Fixed for the visitor's lifetime; it decides whether every evaluation, nested ones
        /// included, goes through the breakpoint path.
        /// </summary>
        private readonly bool _isDebugging;

        /// <summary>
        /// A new visitor per call keeps the debug flag and the position map tied to this one rule
        /// run.
        /// </summary>
        public static object ExecuteRule(string installId, string ruleId, BlockAdapter block, IAppContext env)
        {
            var visitor = new BlockAdapterVisitor(installId, ruleId);
            if (visitor._isDebugging)
            {
                // The position map is built only when debugging. Otherwise _positionData stays
                // null, which is fine because only the debug path reads it.
                var blockById = BlockAdapter.GeneratePositionalDataForTree(block);
                visitor._positionData = blockById.Item2;
            }
            return visitor.VisitAndEvaluate(block, env);
        }
        
        private BlockAdapterVisitor(string installId, string ruleId)
        {
            _installId = installId;
            _ruleId = ruleId ?? "";
            // With no install id no runtime is consulted, and debugging stays off.
            if (installId != null)
            {
                // A missing runtime, debugger or debug-mode collection counts as not debugging;
                // only a non-empty collection turns the debug path on.
                _isDebugging = AppRuntimeFactory.Instance(installId)?.Debugger?.IsInDebugModus?.Any() == true;
            }
        }
        
        private object VisitAndEvaluate(BlockAdapter block, IAppContext env)
        {
            // Every recursive evaluation passes through here, so in debug mode each nested block
            // is reported, not only the root.
            return _isDebugging ? VisitAndEvaluateBreakPoint(block, env) : InnerVisitAndEvaluate(block, env);
        }

        private object InnerVisitAndEvaluate(BlockAdapter block, IAppContext env)
        {
            // The first type test that passes wins, so the order of these checks decides which
            // handler a block gets.
            if (block is FunctionBlock) return VisitAndEvaluateCall((FunctionBlock) block, env);
            if (block is TypeLiteralBlock) return VisitAndEvaluateTypeLiteral((TypeLiteralBlock) block, env);
            if (block is LiteralBlock) return VisitAndEvaluateLiteral((LiteralBlock) block, env);
            if (block is StartArgumentBlock) return VisitAndEvaluateStartArgument((StartArgumentBlock) block, env);
            if (block is RegionBlock) return VisitAndEvaluateContainer((RegionBlock) block, env);
            if (block is VariableBlock) return VisitAndEvaluateVariable((VariableBlock) block, env);
            if (block is LetBlock) return VisitAndEvaluateLet((LetBlock) block, env);
            if (block is UsingBlock) return VisitAndEvaluateUsing((UsingBlock) block, env);
            if (block is ScriptBlock) return VisitAndEvaluateScript((ScriptBlock) block, env);

            // Any other kind of block evaluates to null instead of throwing, including a lambda
            // block reached outside a call argument.
            return null;
        }

        /// <summary>
        /// Holds what a call needs: the method, parameter definitions with the context at index 0,
        /// the invoke target, and the brick definition when one was resolved.
        /// </summary>
        private class ExecutionInfoContainer
        {
            internal MethodInfo MethodCallInfo { get; set; }

            internal ApiFunctionParameterDefinition[] MethodParameters { get; set; }

            internal object InvokeInstance { get; set; }

            internal IBrickDefinition Definition { get; set; }
        }

        /// <summary>
        /// Has two paths. A name without a usable brick definition, or one with a static-method
        /// definition, goes through the script resolver and leaves Definition null; any other name
        /// takes its method and parameters from the brick definition.
        /// </summary>
        private static ExecutionInfoContainer MakeExecutionInformations(string unshortenedName)
        {
            var result = new ExecutionInfoContainer();
            
            IBrickDefinition adapter = null;
            // The factory is consulted only when a security token is on the thread; otherwise
            // adapter stays null and the script resolver path is taken.
            if (SecurityToken.FromThread() != null)
            {
                //die Session muss existieren, sonst kÃ¶nnen null-refs im admin modus auftreten! 
                adapter = BrickDefinitionFactory.Instance().ResolveDefinition(unshortenedName);
            }
            
            if (adapter == null || adapter.FunctionDefinition is ApiFunctionStaticMethodDefinition)
            {
                // Item1 of the resolver result is the invoke target and Item2 is the method; the
                // parameters are read from that method by reflection.
                var res = ScriptInterpreter.Resolver.Resolve(unshortenedName, ScriptInterpreter.ScopeStack);
                result.MethodParameters =
                    res.Item2.GetParameters().Select(n => new ApiFunctionParameterDefinition(n)).ToArray();
                result.MethodCallInfo = res.Item2;
                result.InvokeInstance = res.Item1;
                return result;
            }
            
            result.Definition = adapter;
            result.MethodCallInfo = adapter.FunctionDefinition.Method;
            // For a rule call the parameter list comes from the definition rather than reflection,
            // with an env context entry prepended so index 0 is the context as on every other
            // path.
            if (adapter.FunctionDefinition is RuleCallApiDefinition ruleApiDef)
            {
                var param = new List<ApiFunctionParameterDefinition>
                {
                    new ApiFunctionParameterDefinition("env", typeof(IAppContext), false, null)
                };
                foreach (var apiFunctionParameterDefinition in ruleApiDef.Parameter)
                {
                    param.Add(apiFunctionParameterDefinition);
                }
                result.MethodParameters = param.ToArray();
            }
            else 
            {
                result.MethodParameters =
                    result.MethodCallInfo.GetParameters().Select(n => new ApiFunctionParameterDefinition(n)).ToArray();
            }
            // When the declaring type is not an interface, InvokeInstance is left unset.
            if (!adapter.FunctionDefinition.Method.DeclaringType.GetTypeInfo().IsInterface) return result;
            // For an interface method, the brick table maps the interface to a concrete type and
            // provides the object the method is invoked on.
            var hplink = UnityBase.Resolve<IBrickTable>();
            var concreteType = hplink.ResolveInterfaceToType(adapter.FunctionDefinition.Method.DeclaringType);
            var resolver = (IApiResolver)hplink;
            result.InvokeInstance = resolver.ResolveApiObject(concreteType);

            return result;
        }


        /// <summary>
        /// Visits and evaluates a call block
        /// </summary>
        private object VisitAndEvaluateCall(FunctionBlock block, IAppContext env)
        {
            // The if and switch checks match the call name as written, while the setter check
            // matches the unshortened name.
            var unshortenedName = FunctionBlock.UnshortenCall(block.FunctionName);
            if (block.FunctionName == "if")
                return VisitAndEvaluateIf(block, env);
            if (block.FunctionName == "base.SpecialSwitch")
                return VisitAndEvaluateSwitch(block, env);
            if (unshortenedName == "BaseApiDefinition_LetVariableSet")
                return VisitAndEvaluatePlaceHolderSetter(block, env);

            var execInfos = MakeExecutionInformations(unshortenedName);

            var methodCallInfo = execInfos.MethodCallInfo;
            var methodParameters = execInfos.MethodParameters;
            var invokeInstance = execInfos.InvokeInstance;
            
            // The last parameter is the only one that can be a params array.
            var lastParameter = methodParameters[methodParameters.Length - 1];
            var hasParamArgs = methodParameters.Any() && lastParameter.IsParamsArray;
            
            // 1st is context
            var evaluatedArguments = new object[methodParameters.Length];
            // Slot 0 always holds the context, so block argument i lands in slot i + 1.
            evaluatedArguments[0] = env;

            if (block.Arguments != null)
            {
                Array paramsArray = null;

                for(int i = 0; i< block.Arguments.Length; i++)
                {
                    var arg = block.Arguments[i];
                    
                    // A lambda argument is turned into a typed delegate instead of being evaluated
                    // now.
                    if (arg is LambdaBlock lambda)
                    {
                        var lambdaResult = VisitAndEvaluateLambdaArgument(block, lambda, i, env);
                        evaluatedArguments[i + 1] = lambdaResult;
                        continue;
                    }
                    // A null literal stands for an omitted argument. If the parameter names a
                    // default source, the value is fetched from env by that ID; otherwise the slot
                    // stays null.
                    if (arg is LiteralBlock literal && literal.Value == null)
                    {
                        var defSrc = methodParameters[i + 1].DefaultValue;
                        if (defSrc != null)
                        {
                            var arg1 = defSrc.ID;
                            evaluatedArguments[i + 1] = env.Find(arg1);
                        }
                        continue;
                    }
                    
                    var argEvaluated = VisitAndEvaluate(arg, env);
                    // True for arguments at or past the last parameter slot. For parameters (env,
                    // a, items[]), length 3, block argument 0 is a regular argument and arguments
                    // 1 onwards target the last parameter.
                    var needCheckParams = i >= methodParameters.Length - 2;

                    var inType = argEvaluated?.GetType();
                    if (inType != null)
                    {
                        // At a params position the check is against the element type.
                        // GetElementType returns null for a non-array last parameter, and the
                        // parameter type itself is then used.
                        var targetType = needCheckParams
                            ? lastParameter.ParameterType.GetElementType() ??
                              lastParameter.ParameterType
                            // if we are in params mode, we need to check against their element-type
                            : methodParameters[i + 1].ParameterType;
                        if (Casts.NeedCast(inType, targetType))
                        {
                            // For two generic types the value is not converted; instead the method
                            // is closed over the argument's generic arguments, which requires
                            // equal argument counts.
                            if (inType.IsGenericType && targetType.IsGenericType)
                            {
                                var inTypes = inType.GetGenericArguments();
                                var targetTypes = targetType.GetGenericArguments();
                                if (inTypes.Length != targetTypes.Length)
                                    throw new ArgumentException("unable to find cast: " + inType + " -> " +
                                                                targetType);
                                methodCallInfo = methodCallInfo.MakeGenericMethod(inTypes);
                            }
                            else
                            {
                                // Otherwise the registered cast function is resolved by name and
                                // invoked with (env, value), and its result replaces the argument.
                                var castFunc = Casts.GetCast(inType, targetType);
                                if (castFunc == null)
                                    throw new ArgumentException("unable to find cast: " + inType + " -> " +
                                                                targetType);
                                var res = ScriptInterpreter.Resolver.Resolve(castFunc, ScriptInterpreter.ScopeStack);
                                argEvaluated = res.Item2.Invoke(res.Item1, new[] {env, argEvaluated});
                            }

                        }
                    }

                    // Params positions are collected into one array. For 3 parameters and 4 block
                    // arguments the size is 4 - 3 + 2 = 3, and block arguments 1, 2 and 3 go to
                    // indices 0, 1 and 2.
                    if (needCheckParams && hasParamArgs)
                    {
                        paramsArray = paramsArray ??
                                      Array.CreateInstance(lastParameter.ParameterType.GetElementType(),
                                          block.Arguments.Length - methodParameters.Length + 2);
                        paramsArray.SetValue(argEvaluated, i - (methodParameters.Length - 2));
                    }
                    else
                    {
                        // When the last parameter is not a params array, even a value at the last
                        // position goes straight into its slot.
                        evaluatedArguments[i + 1] = argEvaluated;
                    }
                }

                // If no argument reached the params position, an empty array of the element type
                // fills the slot so the call still matches the signature.
                if (hasParamArgs)
                {
                    evaluatedArguments[methodParameters.Length - 1] = paramsArray ??
                          Array.CreateInstance(lastParameter.ParameterType.GetElementType(), 0);
                }
            }
            else if (hasParamArgs)
            {
                // A call with no argument list still needs an empty params array in the last slot.
                var innerType = lastParameter.ParameterType;
                innerType = innerType.GetElementType();
                evaluatedArguments[methodParameters.Length - 1] = Array.CreateInstance(innerType, 0);
            }
            // A custom executable definition skips reflection and gets the packed arguments
            // itself; its result is then coerced to the declared ReturnType.
            if (execInfos.Definition != null && 
                execInfos.Definition.FunctionDefinition is IExecutableDefinition customDef)
            {
                var exres = customDef.Execute(evaluatedArguments);
                var dest = execInfos.Definition.FunctionDefinition.ReturnType;
                if (exres == null)
                {
                    // A null result becomes the default of the return type: for example 0 for int,
                    // false for bool, null for reference types.
                    return GetDefaultValue(dest);
                }
                var src = exres.GetType();
                if (dest != src)
                {
                    // A registered cast is tried first; an IConvertible value falls back to
                    // Convert.ChangeType, so an int 5 for a double return type becomes 5.0; any
                    // other value is returned unchanged.
                    if (CastConstraint.Instance.CanCast(src, dest))
                    {
                        var cast = CastConstraint.Instance.GetCast(src, dest);
                        var castInfo = ScriptInterpreter.Resolver.Resolve(cast, ScriptInterpreter.ScopeStack);
                        return castInfo.Item2.Invoke(castInfo.Item1, new object[] {env, exres});
                    }

                    if (exres is IConvertible conv)
                    {
                        return Convert.ChangeType(conv, dest);
                    }
                }
                return exres;
            }
            // The method may have been closed over generic arguments during argument casting.
            return methodCallInfo.Invoke(invokeInstance, evaluatedArguments);
        }

        /// <summary>
        /// Value types get a new default instance, reference types null.
        /// </summary>
        private object GetDefaultValue(Type t)
        {
            if (t.GetTypeInfo().IsValueType)
                return Activator.CreateInstance(t);
            return null;
        }

        /// <summary>
        /// Arguments are [condition, then, else], and only the chosen branch is evaluated. Null
        /// selects else, any non-bool value selects then, and a bool selects by its value.
        /// </summary>
        private object VisitAndEvaluateIf(FunctionBlock block, IAppContext env)
        {
            var condition = VisitAndEvaluate(block.Arguments[0], env);

            if (condition == null)
                return VisitAndEvaluate(block.Arguments[2], env);
            if (!(condition is bool))
                return VisitAndEvaluate(block.Arguments[1], env);
            if ((bool)condition)
                return VisitAndEvaluate(block.Arguments[1], env);
            return VisitAndEvaluate(block.Arguments[2], env);
        }

        /// <summary>
        /// Visits and evaluates a type literal block
        /// </summary>
        private object VisitAndEvaluateTypeLiteral(TypeLiteralBlock literal, IAppContext env)
        {
            return literal.Value;
        }

        /// <summary>
        /// Visits and evaluates a literal block
        /// </summary>
        private object VisitAndEvaluateLiteral(LiteralBlock literal, IAppContext env)
        {
            return literal.Value;
        }

        /// <summary>
        /// Visits and evaluates a start argument block
        /// </summary>
        private object VisitAndEvaluateStartArgument(StartArgumentBlock startArgument, IAppContext env)
        {
            // Rule parameters live in env under the rule-parameters key as a ParameterContext; a
            // missing or different object gives null.
            return (env.Find(RuleArgNames.RuleParameters) as ParameterContext)?.Find(startArgument.ArgumentName);
        }

        /// <summary>
        /// Evaluates an inner block in a container block
        /// </summary>
        private object VisitAndEvaluateContainer(RegionBlock container, IAppContext env)
        {
            return VisitAndEvaluate(container.Inner, env);
        }

        /// <summary>
        /// Evaluates a switch statement
        /// </summary>
        private object VisitAndEvaluateSwitch(FunctionBlock switchBlock, IAppContext env)
        {
            // Argument 0 is the value and argument 1 the default; after them come case/branch
            // pairs. With 6 arguments the cases are at 2 and 4 and the branches at 3 and 5. Cases
            // are evaluated in order, the first match by static Equals wins, and later cases are
            // not evaluated.
            var value = VisitAndEvaluate(switchBlock.Arguments[0], env);
            var cases = new List<BlockAdapter>();
            var ifBranches = new List<BlockAdapter>();
            for (int i = 2; i < switchBlock.Arguments.Length; i += 2)
            {
                cases.Add(switchBlock.Arguments[i]);
            }

            for (int i = 3; i < switchBlock.Arguments.Length; i += 2)
            {
                ifBranches.Add(switchBlock.Arguments[i]);
            }

            for (int i = 0; i < cases.Count; i++)
            {
                BlockAdapter switchCase = cases[i];
                BlockAdapter switchBranch = ifBranches[i];
                if (Equals(VisitAndEvaluate(switchCase, env), value))
                    return VisitAndEvaluate(switchBranch, env);
            }

            return VisitAndEvaluate(switchBlock.Arguments[1], env);
        }

        private object VisitAndEvaluateVariable(VariableBlock variable, IAppContext env)
        {
            string name = variable.Name;
            // Variables come only from the shared scope stack; env is not consulted.
            return ScriptInterpreter.ScopeStack.Resolve(name);
        }

        private object VisitAndEvaluateLet(LetBlock let, IAppContext env)
        {
            var def = new Dictionary<string, object>();
            // Every binding is evaluated in the outer scope before the new scope is pushed, so
            // bindings can't see each other. With a repeated name the last binding wins.
            foreach (var tuple in let.Variables)
            {
                def[tuple.Item1] = VisitAndEvaluate(tuple.Item3, env);
            }

            // This scope is popped even if the body throws, like the using block.
            var scope = new Scope(null, def);
            ScriptInterpreter.ScopeStack.Push(scope);
            try
            {
                return VisitAndEvaluate(let.Body, env);
            }
            finally
            {
                ScriptInterpreter.ScopeStack.Pop();
            }
        }
        
        /// <summary>
        /// Arguments[0] must be a VariableBlock naming the target, and Arguments[1] is the new
        /// value; the result of ScopeStack.Set is returned.
        /// </summary>
        private object VisitAndEvaluatePlaceHolderSetter(FunctionBlock setter, IAppContext env)
        {
            var Target = VisitAndEvaluate(setter.Arguments[1], env);
            string name = (setter.Arguments[0] as VariableBlock).Name;
            return ScriptInterpreter.ScopeStack.Set(name, Target);
        }

        /// <summary>
        /// Converts a FunctionBlock into a special type thats used for
        /// lambda-Resolving on the Typechecker
        /// </summary>
        public static FunctionAdapterInfo MakeArgumentInfos(FunctionBlock call)
        {
            var argumentTypes = new List<Type>();
            foreach (var argument in call.Arguments)
            {
                if (argument == null)
                    argumentTypes.Add(null);
                else
                    argumentTypes.Add(argument.GetType());
            }

            return new FunctionAdapterInfo(argumentTypes, null, null);
        }

        private object VisitAndEvaluateLambdaArgument(FunctionBlock call, LambdaBlock lambdaBlock, int index,
            IAppContext env)
        {
            var unshortenedName = FunctionBlock.UnshortenCall(call.FunctionName);
            // The brick definition is resolved here with no security-token check, and its
            // parameter list also counts the context at index 0.
            var adapter = BrickDefinitionFactory.Instance().ResolveDefinition(unshortenedName);
            // Block argument index maps to parameter index + 1, as for the evaluated arguments:
            // parameter 0 is the context.
            var paramDefinition = adapter.FunctionDefinition.Parameter[index + 1];
            var definitions = paramDefinition.LambdaSignature;

            // The first signature entry alone decides whether the lambda takes parameters.
            bool hasLambdaParameter = definitions.First().HasParameter;
            //Func<T0, T1, TResult> =>> typeof(Func<T0,T1,TResult>) =>> [T0, T1, TResult]
            Type[] library = TypeUtil.GetGenericArguments(paramDefinition.ParameterType);

            var genericBindings = new Dictionary<string, Type>();
            var argumentBindings = new Dictionary<int, Type>();
            Type referencedGenericParameter = null;
            // For a generic method, the type checker fills genericBindings by parameter name so a
            // generic result type can be bound below.
            if (adapter.FunctionDefinition.Method.IsGenericMethod)
            {
                var success = adapter.TypeChecker.GenerateFullGenericInformation(MakeArgumentInfos(call),
                    ref genericBindings, ref argumentBindings, ref referencedGenericParameter);
                if (!success)
                {
                    throw new NotImplementedException(
                        "TypeCheckers of GenericMethods MUST implement a working GenerateFullGenericInformation-Method");
                }
            }

            //Return-Type is not included because func may return void
            var types = definitions.Select(n => n.ResultType).ToList();
            // Without lambda parameters the signature types are dropped, which selects Func0.
            if (hasLambdaParameter == false) types.Clear();

            Type lambdaResult = typeof(object);
            // The result type is the last generic argument of the parameter type, so Func<int,
            // string> gives string. A generic parameter is looked up in the bindings, and an
            // object or non-generic parameter keeps object.
            if (paramDefinition.ParameterType != typeof(object) && library.Any())
            {
                lambdaResult = library.Last();
                if (lambdaResult.IsGenericParameter)
                {
                    lambdaResult = genericBindings[lambdaResult.Name];
                }
            }

            //the Return-Type comes first, followed by the parameter types
            var final = new List<Type>();
            // The order matches the helpers' type parameters, result first. One int parameter with
            // a bool result gives [bool, int], so Func1<bool, int> returns a Func<int, bool>.
            final.Add(lambdaResult);
            final.AddRange(types);

            var argCount = types.Count;

            MethodInfo invocationMethod = null;
            // The parameter count picks the helper; more than three parameters throws.
            switch (argCount)
            {
                case 0:
                    invocationMethod = Func0Info;
                    break;
                case 1:
                    invocationMethod = Func1Info;
                    break;
                case 2:
                    invocationMethod = Func2Info;
                    break;
                case 3:
                    invocationMethod = Func3Info;
                    break;
                default:
                    throw new System.Exception("Wer hat eine Funktion gebastelt die es in c# nicht gibt?");
            }

            // The helper is static and gets this visitor, so the delegate evaluates its body with
            // the same debug state.
            return invocationMethod.MakeGenericMethod(final.ToArray()).Invoke(null, new object[] {env, lambdaBlock, this});
        }

        /// <summary>
        /// The delegate pushes a new empty scope on each call, evaluates the body with the captured
        /// env, pops the scope and casts the result to T.
        /// </summary>
        public static Func<T> Func0<T>(IAppContext env, LambdaBlock lambda, BlockAdapterVisitor visitor)
        {
            var def1 = lambda.Definitions[0];
            var lambdaBody = lambda.Eval;
            return () =>
            {
                var defi = new Dictionary<string, object>();
                var scope = new Scope(null, defi);
                ScriptInterpreter.ScopeStack.Push(scope);
                var res = visitor.VisitAndEvaluate(lambdaBody, env);
                ScriptInterpreter.ScopeStack.Pop();
                return (T) res;
            };
        }

        /// <summary>
        /// Each call binds the single lambda parameter name to the argument in a new scope around
        /// the body.
        /// </summary>
        public static Func<K, T> Func1<T, K>(IAppContext env, LambdaBlock lambda, BlockAdapterVisitor visitor)
        {
            var def1 = lambda.Definitions[0];
            var lambdaBody = lambda.Eval;
            return (K n) =>
            {
                var defi = new Dictionary<string, object>();
                defi.Add(def1, n);
                var scope = new Scope(null, defi);
                ScriptInterpreter.ScopeStack.Push(scope);
                var res = visitor.VisitAndEvaluate(lambdaBody, env);
                ScriptInterpreter.ScopeStack.Pop();
                return (T) res;
            };
        }

        /// <summary>
        /// The two parameter names must differ, since Dictionary.Add throws on a duplicate key.
        /// </summary>
        public static Func<K, L, T> Func2<T, K, L>(IAppContext env, LambdaBlock lambda, BlockAdapterVisitor visitor)
        {
            var def1 = lambda.Definitions[0];
            var def2 = lambda.Definitions[1];
            var lambdaBody = lambda.Eval;
            return (K n1, L n2) =>
            {
                var defi = new Dictionary<string, object>();
                defi.Add(def1, n1);
                defi.Add(def2, n2);
                var scope = new Scope(null, defi);
                ScriptInterpreter.ScopeStack.Push(scope);
                var res = visitor.VisitAndEvaluate(lambdaBody, env);
                ScriptInterpreter.ScopeStack.Pop();
                return (T) res;
            };
        }

        /// <summary>
        /// As with two parameters, the three names bind positionally and must be distinct.
        /// </summary>
        public static Func<K, L, M, T> Func3<T, K, L, M>(IAppContext env, LambdaBlock lambda, BlockAdapterVisitor visitor)
        {
            var def1 = lambda.Definitions[0];
            var def2 = lambda.Definitions[1];
            var def3 = lambda.Definitions[2];
            var lambdaBody = lambda.Eval;
            return (K n1, L n2, M n3) =>
            {
                var defi = new Dictionary<string, object>();
                defi.Add(def1, n1);
                defi.Add(def2, n2);
                defi.Add(def3, n3);
                var scope = new Scope(null, defi);
                ScriptInterpreter.ScopeStack.Push(scope);
                var res = visitor.VisitAndEvaluate(lambdaBody, env);
                ScriptInterpreter.ScopeStack.Pop();
                return (T) res;
            };
        }

        /// <summary>
        /// The block's own scope is pushed for the body. A failure is logged and rethrown, and the
        /// scope is popped either way.
        /// </summary>
        private object VisitAndEvaluateUsing(UsingBlock f, IAppContext env)
        {
            ScriptInterpreter.ScopeStack.Push(f.Scope);
            try
            {
                return VisitAndEvaluate(f.Body, env);
            }
            catch (System.Exception e)
            {
                LogWrapper.LogException(e, "unable to evaluate using block");
                throw;
            }
            finally
            {
                ScriptInterpreter.ScopeStack.Pop();
            }
        }
        
        /// <summary>
        /// Return.Value is the script's declared return type; for void the root is simply
        /// evaluated.
        /// </summary>
        private object VisitAndEvaluateScript(ScriptBlock script, IAppContext env)
        {
            
            var Normal = script.Return.Value;
            if (Normal == typeof(void))
            {
                return VisitAndEvaluate(script.Root, env);
            }

            if (script.Root is LiteralBlock literal)
            {
                // A null literal root in a script declared to return object or bool yields true
                // instead of null.
                if (Normal == typeof(object) || Normal == typeof(bool))
                    if (literal.Value == null)
                        return true;

                return VisitAndEvaluate(script.Root, env);
            }

            return VisitAndEvaluate(script.Root, env);
        }

        #region debugging

        /// <summary>
        /// The block is evaluated first and reported afterwards, so the debugger gets the computed
        /// value and nested blocks are reported before their parent. A block missing from the
        /// position map is reported as -1.
        /// </summary>
        private object VisitAndEvaluateBreakPoint(BlockAdapter block, IAppContext env)
        {
            object value = InnerVisitAndEvaluate(block, env);

            if (!_positionData.TryGetValue(block, out int blockId))
                blockId = -1;
            

            string functionIdentifier = "";
            if (block is FunctionBlock fblock) functionIdentifier = fblock.FunctionName;
            
            // A null value is reported with type object.
            Type debugType = value?.GetType() ?? typeof(object);
            CheckForDebugStop(_ruleId, blockId, functionIdentifier, value, debugType,env);
            return value;
        }

        /// <summary>
        /// The runtime is looked up on each check, and the debugger decides whether execution halts
        /// at this block.
        /// </summary>
        public void CheckForDebugStop(string scriptId, int adapterId, string functionIdentifier, object debugValue,
            Type debugType, IAppContext envParam)
        {
            var runtime = AppRuntimeFactory.Instance(_installId);
            runtime.Debugger.CheckIfHaltExecution(scriptId, adapterId, functionIdentifier, debugValue, debugType, envParam);
        }
        

        #endregion
    }
}
