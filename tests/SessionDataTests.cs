/*
 * Checks that SessionData gives values back by name. Strings and numbers return as stored and an
 * unknown name gives null. A dictionary returns as an equal but separate copy, and a script object
 * is rebuilt on the engine passed to GetValue. A List is refused with ProduireException.
 */
using System.Collections.Generic;
using Produire;
using Produire.RuntimeModel;
using Xunit;

namespace Tests
{
    public class SessionDataTests
    {
        [Fact]
        public void StoredValuesComeBack()
        {
            var data = new SessionData();
            var engine = new ScriptEngine();
            data.SetValue("文字", "内容");
            data.SetValue("数", 42);
            Assert.Equal("内容", data.GetValue("文字", engine));
            Assert.Equal(42, data.GetValue("数", engine));
            Assert.Null(data.GetValue("無い", engine));

            var table = new Dictionary<string, int> { { "a", 1 } };
            data.SetValue("表", table);
            var copy = (Dictionary<string, int>)data.GetValue("表", engine);
            Assert.NotSame(table, copy);
            Assert.Equal(table, copy);

            // A different engine here lets the Same check below show that the object was rebuilt
            // on the reading engine.
            var obj = new PObjectConstruct(new ScriptEngine());
            obj.Fields["x"] = 5;
            data.SetValue("物", obj);
            var rebuilt = Assert.IsType<PObjectConstruct>(data.GetValue("物", engine));
            Assert.Same(engine, rebuilt.Engine);
            Assert.Equal(5, rebuilt.Fields["x"]);

            Assert.Throws<ProduireException>(() => data.SetValue("一覧", new List<string>()));
        }
    }
}
