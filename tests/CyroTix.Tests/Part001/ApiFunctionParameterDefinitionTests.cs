using System;
using System.Globalization;
using System.Reflection;
using CyroTix.Toolkit.Consts;
using Xunit;
using ZalroNor.APIDefinition.Attribute;
using ZalroNor.APIDefinition.Impl;
using ZalroNor.Context;

namespace CyroTix.Tests.Part001
{
    public class ApiFunctionParameterDefinitionTests
    {
        /// <summary>
        /// Each parameter of Sample covers one case, taken by index: 0 context, 1 plain, 2 default
        /// from context, 3 lambda, 4 params array.
        /// </summary>
        private interface ISampleApi
        {
            /// <summary>
            /// The lambda attributes stand in reverse order of their indices, and the signature is
            /// expected sorted by index.
            /// </summary>
            object Sample(
                IAppContext env,
                [ArgInfo("count", "Count", "Anzahl")] int count,
                [ArgInfo("", "Package", "Paket"), DefaultContextSource(RuleArgNames.PackageId, typeof(int), -1)] int package,
                [ArgInfo("expression", "Expression", "Ausdruck"), LambdaArgumentDefinition("Second", 1), LambdaArgumentDefinition("First", 0)] Func<int, string, bool> expression,
                [ArgInfo("values", "Values", "Werte")] params object[] values);

            /// <summary>
            /// This parameter is marked both optional and hidden, which the constructor rejects.
            /// </summary>
            object Hidden([ArgInfo("secret", "Secret", "Geheim", IsOptional = true, IsHiddenParameter = true)] int secret);
        }

        private static ParameterInfo Param(string method, int index)
        {
            return typeof(ISampleApi).GetMethod(method).GetParameters()[index];
        }

        private static ApiFunctionParameterDefinition Define(int index, string culture)
        {
            // The description is chosen from the current culture when the definition is built. So
            // the culture is switched only around the constructor and restored even if it throws.
            var old = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo(culture);
                return new ApiFunctionParameterDefinition(Param("Sample", index));
            }
            finally
            {
                CultureInfo.CurrentCulture = old;
            }
        }

        [Fact]
        public void ParameterIsDescribedFromItsMetadata()
        {
            var p = Define(1, "en-US");

            Assert.Equal("count", p.Name);
            Assert.Equal("count", p.DisplayName);
            Assert.Equal("Count", p.Description);
            Assert.Equal(typeof(int), p.ParameterType);
            Assert.False(p.IsOptional);
            Assert.False(p.IsContextParameter);
            Assert.False(p.IsLambdaParameter);
        }

        [Fact]
        public void GermanCultureTakesTheGermanDescription()
        {
            Assert.Equal("Anzahl", Define(1, "de-DE").Description);
        }

        [Fact]
        public void ContextParameterIsRecognised()
        {
            Assert.True(Define(0, "en-US").IsContextParameter);
        }

        [Fact]
        public void DefaultContextSourceMakesTheParameterOptional()
        {
            var p = Define(2, "en-US");

            Assert.True(p.IsDefaultParameter);
            Assert.True(p.IsOptional);
            Assert.Equal(RuleArgNames.PackageId, p.DefaultValue.ID);
            Assert.Equal(-1, p.DefaultValue.FallbackValue);
            // An empty display name in ArgInfo keeps the reflection name.
            Assert.Equal("package", p.DisplayName);
        }

        [Fact]
        public void LambdaSignatureIsOrderedByPlacement()
        {
            var p = Define(3, "en-US");

            Assert.True(p.IsLambdaParameter);
            Assert.Equal(2, p.LambdaSignature.Length);
            Assert.Equal("First", p.LambdaSignature[0].PlaceHolderBrick);
            Assert.Equal(typeof(int), p.LambdaSignature[0].ResultType);
            Assert.Equal("Second", p.LambdaSignature[1].PlaceHolderBrick);
            Assert.Equal(typeof(string), p.LambdaSignature[1].ResultType);
            // For the second placeholder, 1 is its place within the lambda and 3 is the lambda's
            // place among Sample's parameters.
            Assert.Equal(1, p.LambdaSignature[1].LambdaArgumentIndex);
            Assert.Equal(3, p.LambdaSignature[1].ParameterIndex);
        }

        [Fact]
        public void ParamsArrayIsAlwaysOptional()
        {
            var p = Define(4, "en-US");

            Assert.True(p.IsParamsArray);
            Assert.True(p.IsOptional);
        }

        [Fact]
        public void OptionalParameterCannotBeHidden()
        {
            Assert.Throws<ArgumentException>(() => new ApiFunctionParameterDefinition(Param("Hidden", 0)));
        }

        [Fact]
        public void ParametersCompareByNameThenType()
        {
            var a = new ApiFunctionParameterDefinition("a", typeof(int), false, null);
            var b = new ApiFunctionParameterDefinition("b", typeof(int), false, null);
            var aString = new ApiFunctionParameterDefinition("a", typeof(string), false, null);

            Assert.True(a.CompareTo(b) < 0);
            // With equal names, the int parameter sorts before the string one.
            Assert.True(a.CompareTo(aString) < 0);
            Assert.Equal(0, a.CompareTo(new ApiFunctionParameterDefinition("a", typeof(int), false, null)));
            // Null sorts after any definition, so comparing against it gives -1.
            Assert.Equal(-1, a.CompareTo((ApiFunctionParameterDefinition)null));
        }
    }
}
