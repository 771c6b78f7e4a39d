/*
 * Checks that the shared AppHelper instance keeps values by section and key: a multi-string list
 * stores an ID only once, and an integer reads back the caller's default until it is set. Fresh
 * GUIDs for IDs, sections and keys keep values left by earlier runs from matching.
 */
using System;
using Ralbevel.Common;
using Xunit;

namespace VideoMizer2.Tests
{
    public class AppHelperTests
    {
        [Fact]
        public void DismissedNoticeStaysExcludedAndIsStoredOnce()
        {
            AppHelper helper = AppHelper.Instance;
            string sNoticeID = Guid.NewGuid().ToString();
            string sOtherID = Guid.NewGuid().ToString();

            helper.AddRegistyMultiString("Services", "Exclude", sNoticeID);
            string[] aExcluded = helper.GetRegistyMultiString("Services", "Exclude");
            helper.AddRegistyMultiString("Services", "Exclude", sNoticeID);

            Assert.True(helper.ExistsInRegistyMultiString("Services", "Exclude", sNoticeID));
            // The length taken after the first add must match the length after adding the same ID
            // again, so the second add leaves the list unchanged.
            Assert.Equal(aExcluded.Length, helper.GetRegistyMultiString("Services", "Exclude").Length);
            Assert.Single(helper.GetRegistyMultiString("Services", "Exclude"), s => s == sNoticeID);
            Assert.False(helper.ExistsInRegistyMultiString("Services", "Exclude", sOtherID));
        }

        [Fact]
        public void IntegerReadsDefaultUntilStoredAndStaysInItsSection()
        {
            AppHelper helper = AppHelper.Instance;
            string sSection = "Test" + Guid.NewGuid().ToString("N");
            string sKey = Guid.NewGuid().ToString("N");

            Assert.Equal(7, helper.GetRegistyInt(sSection, sKey, 7));
            helper.SetRegistyInt(sSection, sKey, 3);

            Assert.Equal(3, helper.GetRegistyInt(sSection, sKey, 7));
            // Under a null section the same key still gives the default 7, so the stored 3 is
            // found only under sSection.
            Assert.Equal(7, helper.GetRegistyInt(null, sKey, 7));
        }
    }
}
