/*
 * Exercises three kinds of DataProperty data. Sequences step the last digit run of DataValue by
 * the signed amount in FieldName. Database fields show a field mark. Date-time values get change
 * flags chosen by their formats.
 */
using LabelEditor;
using Xunit;

namespace LabelDesigner.Tests
{
    public class DataPropertyTests
    {
        [Fact]
        public void Serial_steps_its_last_number_by_the_step_text_and_shows_it()
        {
            var data = new DataProperty { DataType = DataType.Sequence, DataValue = "A0098-X", FieldName = "+1" };
            // Two steps of +1 carry 0098 through 0099 to 0100, keeping the four-digit width and
            // the text around it.
            data.StepNext();
            data.StepNext();
            Assert.Equal("A0100-X", data.DataValue);
            data.UpdateShownData();
            Assert.Equal("A0100-X", data.ShownValue);
            data.UpdateInfoType();
            Assert.True(data.HasInfoType(InfoChangeType.SequenceData));

            // Moving back over several data rows steps back that many times.
            data.FieldName = "+5";
            // Three rows back at +5 each takes 15 off 100, giving 85, padded to 0085.
            data.StepPrev(3);
            Assert.Equal("A0085-X", data.DataValue);
        }

        [Fact]
        public void Serial_widens_past_its_digits_stops_at_zero_and_leaves_text_alone()
        {
            var data = new DataProperty { DataType = DataType.Sequence, DataValue = "99", FieldName = "-1" };
            // Stepping back by -1 adds one, so 99 becomes 100 and the number grows past its
            // original two digits.
            data.StepPrev();
            Assert.Equal("100", data.DataValue);
            // 200 steps of -1 from 100 would reach -100, but the value stops at zero and keeps the
            // three digits it now has.
            data.StepNext(200);
            Assert.Equal("000", data.DataValue);

            data.DataValue = "NO-DIGITS";
            data.StepNext();
            Assert.Equal("NO-DIGITS", data.DataValue);
        }

        [Fact]
        public void Database_field_without_a_source_shows_its_mark()
        {
            var data = new DataProperty { DataType = DataType.Database, FieldName = "Name", DataValue = "typed" };
            data.UpdateShownData();
            Assert.Equal(DataProperty.CombineFieldMark("Name"), data.ShownValue);
            data.UpdateInfoType();
            Assert.True(data.HasInfoType(InfoChangeType.DatabaseData));
            Assert.False(data.HasInfoType(InfoChangeType.SequenceData));
        }

        [Fact]
        public void Date_time_follows_the_clock_by_the_second_only_when_its_time_shows_seconds()
        {
            var data = new DataProperty { DataType = DataType.DateTime, DateFormat = "yyyy", TimeFormat = "HH:mm:ss" };
            data.UpdateInfoType();
            Assert.True(data.HasInfoType(InfoChangeType.TimeSS));

            data.TimeFormat = "HH:mm";
            data.UpdateInfoType();
            Assert.False(data.HasInfoType(InfoChangeType.TimeSS));
            Assert.True(data.HasInfoType(InfoChangeType.Date | InfoChangeType.Time));
        }
    }
}
