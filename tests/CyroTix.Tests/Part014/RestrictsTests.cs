using System.IO;
using System.Xml.Serialization;
using CyroTix.Restricts.Exceptions;
using CyroTix.Restricts.Option.Impl;
using CyroTix.Restricts.Target;
using CyroTix.Restricts.Target.Impl;
using Xunit;

namespace CyroTix.Tests.Part014
{
    public class RestrictionTargetTests
    {
        [Fact]
        public void TableTarget_MatchesOnlyTheExactTableName()
        {
            RestrictionTargetAdapter target = new DbTableRestrictionTarget("T_ORDERS");
            Assert.True(target.IsTarget("T_ORDERS"));
            // Matching is case-sensitive, and a null name never matches.
            Assert.False(target.IsTarget("t_orders"));
            Assert.False(target.IsTarget(null));
        }

        [Fact]
        public void TableTarget_RoundTripsThroughXmlAsTheBaseType()
        {
            // The serializer is built for the base type only. The concrete target must still come
            // back and match.
            var serializer = new XmlSerializer(typeof(RestrictionTargetAdapter));
            var writer = new StringWriter();
            serializer.Serialize(writer, new DbTableRestrictionTarget("T_ORDERS"));
            var back = (RestrictionTargetAdapter)serializer.Deserialize(new StringReader(writer.ToString()));
            Assert.True(back.IsTarget("T_ORDERS"));
        }
    }

    public class RestrictionOptionTests
    {
        [Fact]
        public void Options_DescribeTheirValues()
        {
            // Mandator numbers are joined with "; " and a parent range is written as "from-to".
            Assert.Equal("MandatorRestrictionOption: 3; 5", new MandatorRestrictionOption(new[] { 3, 5 }).Description);
            Assert.Equal("ParentOption: 9051-9100", new ParentOption(9051, 9100).Description);
            Assert.Equal("TemplateRestrictionOption: False", new TemplateRestrictionOption(false).Description);
        }
    }

    public class RestrictionExceptionTests
    {
        [Fact]
        public void ValueCheck_ListsTheClausesOnlyWhenThereAreAny()
        {
            // An empty clause text gives the bare message. Otherwise a colon, a newline and the
            // clauses follow.
            Assert.Equal("Die Daten werden nicht gespeichert, da sie anschließend aufgrund von Restriktionen nicht wieder angezeigt werden könnten!",
                new ValueCheckException("").Message);
            Assert.EndsWith(":\nMandant = 3", new ValueCheckException("Mandant = 3").Message);
        }
    }
}
