using System;
using System.Reflection;
using CyroTix.DBLayer.Traditional.API;
using CyroTix.Mobile.Scripting;
using CyroTix.Process.Lib.Language.Impl;
using Xunit;
using ZalroNor.APIDefinition.Impl;

namespace CyroTix.Tests.Part004
{
    /// <summary>
    /// The brick table reaches LhStateTableApi's bricks through ILhStateTableApiScripting; lambda bricks name their
    /// placeholders, which the interpreter evaluates itself.
    /// </summary>
    public class LhStateTableApiBrickTests
    {
        static LhStateTableApiBrickTests()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                new AssemblyName(e.Name).Name.StartsWith("cyrotix.", StringComparison.OrdinalIgnoreCase) ? typeof(MobileBrickTable).Assembly : null;
        }

        [Fact]
        public void FilterBrick_ResolvesToTheInterfaceWithItsRecordPlaceholder()
        {
            var info = MobileBrickTable.Instance.ResolveFunctionNameToExecutionInfos("LhStateTableApi_FilterRecordSet");

            Assert.Equal(typeof(ILhStateTableApiScripting), info.Item1);
            var definition = new ApiFunctionDefinition("LhStateTableApi_FilterRecordSet", info.Item3);
            var lambda = Assert.Single(definition.LambdaParameter);
            Assert.Equal("LhStateTableApi_PlaceHolderFilter", Assert.Single(lambda.LambdaSignature).PlaceHolderBrick);

            var placeholder = MobileBrickTable.Instance.ResolveFunctionNameToExecutionInfos("LhStateTableApi_PlaceHolderFilter");
            Assert.Equal(typeof(FunctionLambdaPlaceHolder), new ApiFunctionDefinition("LhStateTableApi_PlaceHolderFilter", placeholder.Item3).InitFunction);
        }

        [Fact]
        public void SaveContextTree_IsALambdaWithoutParameter()
        {
            var method = MobileBrickTable.Instance.ResolveFunctionNameToExecutionInfos("LhStateTableApi_SaveContext2").Item3;

            var lambda = Assert.Single(new ApiFunctionDefinition("LhStateTableApi_SaveContext2", method).LambdaParameter);

            Assert.False(Assert.Single(lambda.LambdaSignature).HasParameter);
        }
    }
}
