/*
 * Tests that a watch target line decodes into its fields and encodes back to the same line, that a
 * bad boolean is rejected, and how the shared comparer orders targets.
 */
using lorrevia.com.UCS.Customize;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace lorrevia.com.UCS.Customize.Tests
{
    /// <summary>
    /// 監視対象情報のエンコード・デコード・比較のテスト
    /// </summary>
    public class WatchCounterInfoTests
    {
        [Fact]
        public void EncodeDecode_RoundTripsAndRejectsMalformedBool()
        {
            // The line has spaces around Cat, a quoted comma in the instance, doubled quotes in
            // the key pattern, stats type 200 and a watch code of W1.
            WatchCounterInfo tmpInfo = new WatchCounterInfo(" Cat ,True,\"a,b\",Cnt,False,%CategoryName%,\"say \"\"x\"\"\",%Number_Average%,200,,,W1");
            WatchCounterInfo tmpCopy = new WatchCounterInfo(tmpInfo.EncodeString);

            Assert.Equal("Cat", tmpCopy.CategoryName);
            Assert.True(tmpCopy.MultiInstance);
            Assert.Equal("a,b", tmpCopy.InstanceName);
            Assert.Equal("Cnt", tmpCopy.CounterName);
            Assert.False(tmpCopy.IsEnable);
            Assert.Equal("%CategoryName%", tmpCopy.CustomOrderNamePattern);
            Assert.Equal("say \"x\"", tmpCopy.CustomKeyStringPattern);
            Assert.Equal("%Number_Average%", tmpCopy.CustomValueStringPattern);
            Assert.Equal(WatchCounterInfo.StatsTypeCode.Rate, tmpCopy.StatsType);
            Assert.Equal("W1", tmpCopy.CustomWatchCD);
            // Encoding the decoded copy must give back the same line.
            Assert.Equal(tmpInfo.EncodeString, tmpCopy.EncodeString);

            // yes is not accepted as the multi-instance boolean.
            Assert.Throws<FormatException>(() => new WatchCounterInfo("Cat,yes,a,Cnt,True,,,,100,,,"));
        }

        [Fact]
        public void Comparer_OrdersCaseInsensitivelyByCategoryInstanceCounter()
        {
            List<WatchCounterInfo> tmpList = new List<WatchCounterInfo>();
            foreach (string tmpLine in new[] { "b,True,a,a", "A,True,b,a", "a,True,A,b", "a,True,a,A" })
            {
                // Adds the remaining fields so each line has all twelve.
                tmpList.Add(new WatchCounterInfo(tmpLine + ",True,,,,100,,,"));
            }

            tmpList.Sort(WatchCounterInfo.Comparer);

            // Comparison goes by category, then instance, then counter, ignoring case each time.
            // So a/A/b comes after a/a/A because of its instance, and before A/b/a.
            Assert.Equal(new[] { "a/a/A", "a/A/b", "A/b/a", "b/a/a" }, tmpList.Select(w => w.CategoryName + "/" + w.InstanceName + "/" + w.CounterName));
        }
    }
}
