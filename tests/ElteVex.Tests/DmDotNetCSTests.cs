/*
 * Unit tests of the DmDotNetCS value and path types that need no schema or file. They cover
 * DmDataType conversion, formatting with decimal commas, equality, DataContract serialization and
 * typed parameter lists, then TdlPath printing, EvalContext variables, model nodes, drop-down
 * items and TdbNodeData cloning. RoundTrip writes a value through DataContractSerializer into
 * memory and reads it back, so equality afterwards shows that each type survives serialization.
 * NodeValue exists only to build a NODE-typed value, which none of the constructors used here
 * produce, and so to show that serialization refuses it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using DmDotNetCS;
using Xunit;
using T = DmDotNetCS.DmDataType.Types;

namespace ElteVex.Tests
{
    public class DmDotNetCSTests
    {
        class NodeValue : DmDataType
        {
            public NodeValue() { m_type = Types.NODE; }
        }

        static DmDataType RoundTrip(DmDataType value)
        {
            var serializer = new DataContractSerializer(typeof(DmDataType));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                // Rewinding the stream is needed; otherwise ReadObject would start at the end of
                // the written data.
                stream.Position = 0;
                return (DmDataType)serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void ConvertParsesEachTypeAndGivesInvalidOnFailure()
        {
            // CHAR takes the first character of longer input, so "xy" becomes 'x'.
            Assert.Equal(new DmDataType('x'), DmDataType.convert("xy", T.CHAR));
            Assert.Equal(new DmDataType("Text"), DmDataType.convert("Text", T.STRING));
            Assert.Equal(new DmDataType(42L), DmDataType.convert("42", T.INT));
            // Dates are parsed as day.month.year, so "05.03.2021" is 5 March.
            Assert.Equal(new DateTime(2021, 3, 5), DmDataType.convert("05.03.2021", T.DATE).getDate());
            // A decimal comma is accepted. CURRENCY and DOUBLE both yield 1.5 but differ in type:
            // the one-argument constructor builds a currency, and passing false builds a plain
            // double.
            Assert.Equal(new DmDataType(1.5), DmDataType.convert("1,5", T.CURRENCY));
            Assert.Equal(new DmDataType(1.5, false), DmDataType.convert("1,5", T.DOUBLE));
            // Each of these gives INVALID instead of throwing: an empty char, an INT beyond the
            // long range, text as a double, a malformed date, and "True" as BOOL, even though a
            // bool prints as "True".
            foreach (var failed in new[] { DmDataType.convert("", T.CHAR), DmDataType.convert("99999999999999999999", T.INT),
                DmDataType.convert("abc", T.DOUBLE), DmDataType.convert("kein Datum", T.DATE), DmDataType.convert("True", T.BOOL) })
            {
                Assert.Equal(T.INVALID, failed.getType());
            }
        }

        [Fact]
        public void ToStringFormatsEachTypeAndOption()
        {
            var dbl = new DmDataType(2.26, false);
            // 2.26 is rounded to 1, 0, 2 and 4 places; Default gives one decimal, so it prints
            // "2,3".
            Assert.Equal(new[] { "2,3", "2", "2,26", "2,2600" },
                new[] { DmDataType.FormatOption.Default, DmDataType.FormatOption.Double_0, DmDataType.FormatOption.Double_2, DmDataType.FormatOption.Double_4 }.Select(o => dbl.ToString(o)));
            // A currency ignores Double_0 and keeps two places, so 3.456 prints "3,46".
            Assert.Equal("3,46", new DmDataType(3.456).ToString(DmDataType.FormatOption.Double_0));
            Assert.Equal("True", new DmDataType(true).ToString());
            Assert.Equal("5", new DmDataType(5L).ToString());
            Assert.Equal("x", new DmDataType('x').ToString());
            Assert.Equal("05.03.2021", new DmDataType(new DateTime(2021, 3, 5)).ToString());
            // The invalid-date marker prints as an empty string.
            Assert.Equal("", new DmDataType(DmDataType.InvalidDate).ToString());
            // Containers print recursively as [count]:{items}, with items separated by commas and
            // no spaces.
            Assert.Equal("[2]:{a,[2]:{5,b}}", new DmDataType(new DmDataType("a"), new DmDataType(new DmDataType(5L), new DmDataType("b"))).ToString());
            Assert.Equal("INVALID", new DmDataType().ToString());
            // Listed by underlying value, the four options give precisions 1, 0, 2 and 4, which
            // matches the strings above.
            Assert.Equal(new[] { 1, 0, 2, 4 }, Enum.GetValues(typeof(DmDataType.FormatOption)).Cast<DmDataType.FormatOption>().Select(DmDataType.getDoublePrecision));
        }

        [Fact]
        public void EqualityNeedsSameTypeAndValue()
        {
            // Equality checks the type as well as the number: INT 1 differs from DOUBLE 1.0, and a
            // plain double differs from a currency of the same amount.
            Assert.NotEqual(new DmDataType(1L), new DmDataType(1.0, false));
            Assert.NotEqual(new DmDataType(1.0, false), new DmDataType(1.0, true));
            Assert.Equal(new DmDataType(), new DmDataType());
            // Comparing with null or with a raw string returns false rather than throwing.
            Assert.False(new DmDataType("a").Equals(null));
            Assert.False(new DmDataType("a").Equals("a"));
            // Containers compare element by element, and lists of different lengths are unequal
            // even when the first elements match.
            Assert.Equal(new DmDataType(new DmDataType("a"), new DmDataType(2L)), new DmDataType(new DmDataType("a"), new DmDataType(2L)));
            Assert.NotEqual(new DmDataType(new DmDataType("a"), new DmDataType(2L)), new DmDataType(new DmDataType("a"), new DmDataType(3L)));
            Assert.NotEqual(new DmDataType(new[] { new DmDataType("a") }), new DmDataType(new DmDataType("a"), new DmDataType("a")));
        }

        [Fact]
        public void SerializationRoundTripsEveryTypeButRefusesNode()
        {
            // A single container holding every non-NODE type, including an INVALID value and a
            // nested container.
            var all = new DmDataType(new DmDataType('c'), new DmDataType("s"), new DmDataType(7L), new DmDataType(1.25, false),
                new DmDataType(9.99), new DmDataType(true), new DmDataType(new DateTime(2020, 2, 29)), new DmDataType(),
                new DmDataType(new DmDataType("innen"), new DmDataType(1L)));
            var back = RoundTrip(all);
            Assert.Equal(all, back);
            // Element 4 was built with the one-argument double constructor and must come back
            // still typed CURRENCY, not DOUBLE.
            Assert.Equal(T.CURRENCY, back.getContainer()[4].getType());
            // A NODE value fails during the round trip; ThrowsAny accepts any exception type.
            Assert.ThrowsAny<Exception>(() => RoundTrip(new NodeValue()));
        }

        [Fact]
        public void ParamListsAndTypedValues()
        {
            // Parameters are comma-separated pairs of a type word and a name, and the space after
            // a comma is optional.
            Assert.Equal(new[] { T.STRING, T.INT, T.CONTAINER }, DmDataType.TypesFromParamList("STRING Vorlage, INT Anzahl,CONTAINER Liste"));
            // If any part has a type but no name, the whole result is null.
            Assert.Null(DmDataType.TypesFromParamList("STRING Vorlage, INT"));
            // NODE is not allowed as a parameter type and throws instead of returning null.
            Assert.ThrowsAny<Exception>(() => DmDataType.TypesFromParamList("NODE Knoten"));
            // GetValue trims the text and drops the leading type word, keeping the inner spaces.
            Assert.Equal("Karl Mustermann", DmDataType.GetValue(" STRING Karl Mustermann "));
            // A type word with no value after it gives an empty string.
            Assert.Equal("", DmDataType.GetValue("INT"));
        }

        [Fact]
        public void GettersRefuseOtherTypesAndCopiesShareContainers()
        {
            // Typed getters throw for any other type rather than converting, so callers check
            // getType first. The same applies to container access on a non-container.
            Assert.ThrowsAny<Exception>(() => new DmDataType('x').getString());
            Assert.ThrowsAny<Exception>(() => new DmDataType(1L).getDouble());
            Assert.ThrowsAny<Exception>(() => new DmDataType(1.0).getInt());
            Assert.ThrowsAny<Exception>(() => new DmDataType("1").getBool());
            Assert.ThrowsAny<Exception>(() => new DmDataType("1").getDate());
            Assert.ThrowsAny<Exception>(() => new DmDataType("1").getContainer());
            Assert.ThrowsAny<Exception>(() => new DmDataType("1").addToContainer(new DmDataType()));
            Assert.Equal(2.5, new DmDataType(2.5, false).getDouble());

            var original = new DmDataType();
            original.initContainer();
            // The copy constructor shares the container: an item added to the original after
            // copying shows up in the copy.
            var copy = new DmDataType(original);
            original.addToContainer(new DmDataType("neu"));
            Assert.Single(copy.getContainer());
        }

        [Fact]
        public void TdlPathsPrintAndAppend()
        {
            var path = new TdlPath(TdlPath.PathSearchRule.exactMatch);
            path.add(new TdlPathPart(TdlPathPart.ElementType.root, 0));
            path.add(new TdlPathPart(TdlPathPart.ElementType.namedElement, "Mann"));
            path.add(new TdlPathPart(TdlPathPart.ElementType.branchSelector, 2));
            path.add(new TdlPathPart(TdlPathPart.ElementType.namedElement, "Eink"));
            // A path that starts with a root part is absolute.
            Assert.True(path.isAbsolutePath);

            var rel = new TdlPath(TdlPath.PathSearchRule.exactOrParentMatch) { ControlName = "Feld" };
            rel.add(new TdlPathPart(TdlPathPart.ElementType.levelUp, 0));
            rel.add(new TdlPathPart(TdlPathPart.ElementType.numericElement, 3));
            rel.add(new TdlPathPart(TdlPathPart.ElementType.WildCard, 0));
            Assert.False(rel.isAbsolutePath);
            // Appending copies the relative parts and also takes over the relative path's search
            // rule and control name.
            Assert.True(path.appendRelativePath(rel));
            // Printed form: root as "/", parts joined by ".", a branch selector as "@(n)" before
            // the next name, a level-up as "^", a wildcard as "*", and the control name after
            // "->".
            Assert.Equal("/.Mann.@(2)Eink.^.3.*->Feld", path.ToString());
            Assert.Equal(TdlPath.PathSearchRule.exactOrParentMatch, path.Rule);
            // A second append returns false and adds nothing: 4 own parts plus 3 appended still
            // give 7.
            Assert.False(path.appendRelativePath(rel));
            Assert.Equal(7, path.pathElements.Count);

            var gotoRep = new TdlGotoRep();
            gotoRep.PathList.Add(rel);
            gotoRep.PathList.Add(path);
            // Alternative paths are joined with " ? " in list order.
            Assert.Equal("^.3.*->Feld ? /.Mann.@(2)Eink.^.3.*->Feld", gotoRep.ToString());
        }

        [Fact]
        public void EvalContextVariables()
        {
            var ctx = new EvalContext();
            // A fresh context uses "/" as its root node.
            Assert.Equal("/", ctx.RootNode);
            // addVariable refuses a name that already exists and modifyVariable refuses an unknown
            // one; both signal this by returning false, not by throwing.
            Assert.True(ctx.addVariable("a", new DmDataType(1L)));
            Assert.False(ctx.addVariable("a", new DmDataType(2L)));
            Assert.True(ctx.modifyVariable("a", new DmDataType(3L)));
            Assert.False(ctx.modifyVariable("b", new DmDataType(3L)));
            Assert.Equal(new DmDataType(3L), ctx.Variables["a"]);
            Assert.False(ctx.Variables.ContainsKey("b"));

            // Known variables are stored apart from Variables. Reading one before it is set
            // throws, setting it twice overwrites, and "recnum" never appears among the named
            // variables.
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => ctx.getKnwonVariable(EvalContext.KnownVariables.recNum));
            ctx.setKnwonVariable(EvalContext.KnownVariables.recNum, new DmDataType(1L));
            ctx.setKnwonVariable(EvalContext.KnownVariables.recNum, new DmDataType(2L));
            Assert.Equal(new DmDataType(2L), ctx.getKnwonVariable(EvalContext.KnownVariables.recNum));
            Assert.False(ctx.Variables.ContainsKey("recnum"));
        }

        [Fact]
        public void ModelNodesDropDownItemsAndNodeData()
        {
            var root = new DMModelNode(null, "root", null);
            Assert.Null(root.getChild("1"));
            // A new child whose name is already present replaces the earlier one. The int 1 and
            // the string "1" address the same slot, so two children remain and the lookup finds
            // the replacement.
            new DMModelNode(root, 1, new DmDataType("alt"));
            var replacement = new DMModelNode(root, "1", new DmDataType("neu"));
            new DMModelNode(root, "Name", null);
            Assert.Equal(2, root.ChildrenCount);
            Assert.Same(replacement, root.getChild("1"));
            // A child created with null data reports hasData as false.
            Assert.False(root.getChild("Name").hasData);

            // Drop-down items compare and hash on their key only and ignore the display text, so
            // the set keeps a single item.
            Assert.Equal(new DropDownListItemProperty("1", "eins"), new DropDownListItemProperty("1", "one"));
            Assert.NotEqual(new DropDownListItemProperty("1", "eins"), new DropDownListItemProperty("2", "eins"));
            Assert.False(new DropDownListItemProperty("1", "eins").Equals("1"));
            Assert.Single(new HashSet<DropDownListItemProperty> { new DropDownListItemProperty("1", "eins"), new DropDownListItemProperty("1", "one") });

            var data = new TdbNodeData();
            // Each public property gets a non-default value: its own name for strings, true for
            // bools, the name's length for ints, and otherwise the second enum member, which
            // assumes all properties are of these kinds.
            foreach (var p in typeof(TdbNodeData).GetProperties())
            {
                p.SetValue(data, p.PropertyType == typeof(string) ? p.Name : p.PropertyType == typeof(bool) ? (object)true
                    : p.PropertyType == typeof(int) ? (object)p.Name.Length : Enum.GetValues(p.PropertyType).GetValue(1));
            }
            // clone must return a distinct object whose every property equals the original's.
            var clone = data.clone();
            Assert.NotSame(data, clone);
            foreach (var p in typeof(TdbNodeData).GetProperties())
            {
                Assert.Equal(p.GetValue(data), p.GetValue(clone));
            }
        }
    }
}
