/*
 * xUnit tests for Cache creation, replacement and eviction, with and without a strategy. They also
 * cover GraphicsHolder disposal, the two-way Map, the RegExps patterns and FontCollection. The
 * last test scans the source files for the UI string keys they use and checks that each has text
 * in the resource set for the current UI culture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using Dorlalix.P5.Utils;
using Dorlalix.P5.WPF.Utils.Text;
using Xunit;

namespace Dorlalix.P5.WPF.Utils.Tests
{
    public class UtilsTests
    {
        /// <summary>
        /// A strategy that always asks for eviction and always names key 1, recording each key it
        /// evicts.
        /// </summary>
        private sealed class EvictFirstKey : ICacheEvictionStrategy<int, string>
        {
            public readonly List<int> Evicted = new List<int>();
            public void OnGetExistingValue(int key, string value) { }
            public void OnCreateValue(int key, string value) { }
            public void OnEvict(int key) { Evicted.Add(key); }
            public void OnManualEvict(int key) { }
            public void OnAdd(int key, string value) { }
            public bool ShouldEvict() { return true; }
            public int FindEvict() { return 1; }
        }

        [Fact]
        public void CacheCreatesOnceReplacesAndEvicts()
        {
            // created counts calls to the value creator, which shows when a value is built again
            // instead of being reused.
            int created = 0;
            var cache = new Cache<int, string>(key => { created++; return "v" + key; });

            Assert.Equal("v1", cache.Get(1));
            Assert.Equal("v1", cache.Get(1));
            Assert.Equal(1, created);

            // Add replaces the cached value. Evict removes it, so the next Get calls the creator
            // again and created becomes 2.
            cache.Add(1, "x");
            Assert.Equal("x", cache.Get(1));

            cache.Evict(1);
            Assert.Equal("v1", cache.Get(1));
            Assert.Equal(2, created);
        }

        [Fact]
        public void CacheEvictsTheKeyItsStrategyFinds()
        {
            int created = 0;
            var strategy = new EvictFirstKey();
            // The test expects Get(1), Get(2) and then Get(1) again to call the creator three
            // times, because the strategy evicts key 1.
            var cache = new Cache<int, string>(key => { created++; return "v" + key; }, strategy);

            cache.Get(1);
            cache.Get(2);
            Assert.Equal("v1", cache.Get(1));

            Assert.Equal(3, created);
            Assert.Contains(1, strategy.Evicted);
        }

        [Fact]
        public void GraphicsHolderDisposesTheGraphicsItHolds()
        {
            using (var bitmap = new System.Drawing.Bitmap(4, 4))
            using (var target = System.Drawing.Graphics.FromImage(bitmap))
            {
                // The holder is expected to return the same Graphics for the same HDC until it is
                // disposed.
                IntPtr hdc = target.GetHdc();
                var holder = new GraphicsHolder();
                System.Drawing.Graphics held = holder.GetGraphics(hdc);
                Assert.Same(held, holder.GetGraphics(hdc));

                // After Dispose, the held Graphics is disposed, so reading Clip throws, and the
                // next GetGraphics call creates a new Graphics. The second Dispose releases that
                // one before the HDC is handed back to its Graphics.
                holder.Dispose();

                Assert.Throws<ArgumentException>(() => held.Clip);
                Assert.NotSame(held, holder.GetGraphics(hdc));
                holder.Dispose();
                target.ReleaseHdc(hdc);
            }
        }

        [Fact]
        public void MapLooksUpBothWaysAndRefusesARepeatedKey()
        {
            // Lookups work in both directions, and adding a key that already exists throws
            // ArgumentException.
            var map = new Map<int, string>();
            map.Add(1, "one");

            Assert.Equal("one", map.GetValue(1));
            Assert.Equal(1, map.GetKey("one"));
            Assert.True(map.ContainsKey(1) && map.ContainsValue("one"));
            Assert.Throws<ArgumentException>(() => map.Add(1, "uno"));
        }

        [Fact]
        public void RegExpsTellUnsignedIntegersAndIdentifiers()
        {
            // A leading zero is allowed, but a sign or a decimal point is not.
            Assert.Matches(RegExps.UNSIGNED_INT, "0409");
            Assert.DoesNotMatch(RegExps.UNSIGNED_INT, "-1");
            Assert.DoesNotMatch(RegExps.UNSIGNED_INT, "1.5");

            // An identifier may start with an underscore and contain digits after the first
            // character, but may not start with a digit or contain a hyphen.
            Assert.Matches(RegExps.IDENTIFIER, "_font1");
            Assert.DoesNotMatch(RegExps.IDENTIFIER, "1font");
            Assert.DoesNotMatch(RegExps.IDENTIFIER, "font-size");
        }

        [Fact]
        public void FontCollectionListsAnInstalledFont()
        {
            // The outcome depends on the fonts installed on the machine running the test.
            Assert.Contains(System.Drawing.FontFamily.GenericSansSerif.Name, FontCollection.INST.FontFamilies);
        }

        [Fact]
        public void EveryUiStringTheCodeReadsHasText()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the output folder until it finds the project file. Trimming the
            // trailing separator makes GetDirectoryName move up one level instead of just dropping
            // that separator.
            while (!File.Exists(Path.Combine(dir, "src", "Dorlalix.P5.WPF.Utils.csproj")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            // Collects each quoted IDS_WPFU_ key made of uppercase letters and underscores. A key
            // containing digits or lowercase letters would not be collected.
            List<string> keys = Directory.GetFiles(Path.Combine(dir, "src"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), "\"(IDS_WPFU_[A-Z_]+)\"").Cast<Match>())
                .Select(match => match.Groups[1].Value).Distinct().ToList();
            // Reads the string set from the assembly holding the Resources class, using that
            // class's culture, which is the current UI culture.
            var resources = new ResourceManager("Dorlalix.P5.Resources.Rsc.Dorlalix.P5.Wpf.Utils",
                typeof(Dorlalix.P5.Resources.Resources).Assembly);

            // Fails if the scan finds no keys, so the loop below cannot pass without checking
            // anything.
            Assert.NotEmpty(keys);
            // The key is passed as the failure message, so a failing assert names the missing or
            // blank string.
            foreach (string key in keys)
                Assert.False(string.IsNullOrWhiteSpace(
                    resources.GetString(key, Dorlalix.P5.Resources.Resources.INST.CurrentCulture)), key);
        }
    }
}
