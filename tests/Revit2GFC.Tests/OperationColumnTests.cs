/*
 * Checks column operations on the ops-columns.xml sample: how a column base is classified and
 * measured, which columns count as prisms, and how a named parameter is read into a double, int,
 * string or ElementId. Each test opens and converts the sample again through OperationModel.Open,
 * then fetches elements by integer id.
 */
using Autodesk.Revit.DB;
using Revit2GFCModel;
using Revit2GFCOperation;
using Xunit;
using BaseType = Revit2GFCOperation.ColumnBaseOperation.ColumnBaseTypeEnum;

namespace Revit2GFC.Tests
{
    public class OperationColumnTests
    {
        [Fact]
        public void ColumnBaseOperationTellsTheKindOfBaseAndItsSizes()
        {
            RevitData data = OperationModel.Open("ops-columns.xml");
            // Every base passed here must first be reported as not an irregular solid and as
            // having the expected kind. The enum is cast to int because GetColumnBaseType returns
            // an int code.
            ColumnBaseInfo Base(int id, BaseType type)
            {
                Assert.False(ColumnBaseOperation.IsAbnormitySolid(data.Get(id)));
                Assert.Equal((int)type, ColumnBaseOperation.GetColumnBaseType(data.Get(id)));
                return ColumnBaseOperation.GetColumnBaseInfo(data.Get(id), false);
            }

            ColumnBaseInfo rect = Base(300, BaseType.ENUM_JXSZD);
            // The sizes are compared as whole numbers. The rectangular base has both sections 610
            // by 610 and a height of 305.
            Assert.Equal(new[] { 305, 610, 610, 610, 610 }, new[] { rect.Height, rect.SectionWidth1, rect.SectionHeight1, rect.SectionWidth2, rect.SectionHeight2 });
            ColumnBaseInfo tapered = Base(301, BaseType.ENUM_LTXSZD);
            // For the tapered base the first and second sections differ (914 against 610), which
            // is what sets it apart from the rectangular one.
            Assert.Equal(new[] { 914, 610 }, new[] { tapered.SectionWidth1, tapered.SectionWidth2 });
            ColumnBaseInfo round = Base(302, BaseType.ENUM_YXSZD);
            Assert.Equal(new[] { 305, 305 }, new[] { round.SectionWidth1, round.SectionHeight2 });
            // Element 303 is the one base reported as an irregular solid, so it is not passed
            // through Base.
            Assert.True(ColumnBaseOperation.IsAbnormitySolid(data.Get(303)));
        }

        [Fact]
        public void IsPodetiumTellsPrismsRoundOnesIncludedFromTaperedColumns()
        {
            RevitData data = OperationModel.Open("ops-columns.xml");

            Assert.True(GCLColumnoperation.IsPodetium(data.Get(400)));
            Assert.True(GCLColumnoperation.IsPodetium(data.Get(402)));
            // Elements 400 and 402 are reported as prisms and 401 is not.
            Assert.False(GCLColumnoperation.IsPodetium(data.Get(401)));
        }

        [Fact]
        public void GetParameterByNameConvertsBetweenStorageTypes()
        {
            RevitData data = OperationModel.Open("ops-columns.xml");
            Element column = data.Get(400);
            // Sentinel start values, so a call that leaves its variable untouched shows up in the
            // asserts that follow.
            double d = -1;
            int n = -1;
            string s = null;
            ElementId id = null;

            ParameterOperation.GetParameterByName(column, "长度", ref d);
            Assert.Equal(3.5, d);
            ParameterOperation.GetParameterByName(column, "编号", ref d);
            Assert.Equal(12, d);
            // Neither the 材质 parameter nor the missing 没有 parameter can fill a double, and both
            // calls leave d at the 12 read before.
            ParameterOperation.GetParameterByName(column, "材质", ref d);
            ParameterOperation.GetParameterByName(column, "没有", ref d);
            Assert.Equal(12, d);
            ParameterOperation.GetParameterByName(column, "长度", ref n);
            // The same 3.5 read into an int gives 3, not 4, so the fraction is dropped rather than
            // rounded.
            Assert.Equal(3, n);
            ParameterOperation.GetParameterByName(column, "数量", ref s);
            Assert.Equal("4", s);
            ParameterOperation.GetParameterByName(column, "材质", ref s);
            // Unlike the double case, the string is overwritten: it was "4" and becomes empty.
            Assert.Equal("", s);
            ParameterOperation.GetParameterByName(column, "材质", ref id);
            Assert.Equal(40, id.IntegerValue);
            ParameterOperation.GetParameterByName(column, "数量", ref id);
            // A parameter that holds no id sets the variable to InvalidElementId; it does not keep
            // the 40 read just before.
            Assert.Equal(ElementId.InvalidElementId, id);
        }
    }
}
