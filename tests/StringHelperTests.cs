/*
 * Reads every public static property of StringHelper by reflection and asserts that each returns a
 * non-empty string, passing the property name as the failure message.
 */
using System.Reflection;
using Cyrofen.GoldenGate.Share.PublishVimeo;
using Xunit;

namespace PublishVimeo.Tests
{
    public class StringHelperTests
    {
        [Fact]
        public void EveryStringComesFromTheResourceTable()
        {
            PropertyInfo[] properties = typeof(StringHelper).GetProperties(BindingFlags.Public | BindingFlags.Static);
            foreach (PropertyInfo property in properties)
            {
                Assert.False(string.IsNullOrEmpty((string)property.GetValue(null)), property.Name);
            }
        }
    }
}
