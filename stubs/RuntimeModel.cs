// スタンドイン: スクリプトエンジンの実行時オブジェクトモデルの代わり。
// スクリプトのオブジェクトは、属するエンジンと名前ごとのフィールド値だけを持つ。
using System;
using System.Collections.Generic;

namespace Produire.RuntimeModel
{
    /// <summary>
    /// スクリプトのオブジェクト
    /// </summary>
    public class PObjectConstruct
    {
        public PObjectConstruct(ScriptEngine engine)
        {
            this.Engine = engine;
        }

        /// <summary>
        /// 属するエンジン
        /// </summary>
        public ScriptEngine Engine { get; private set; }

        /// <summary>
        /// フィールド値 (名前ごと)
        /// </summary>
        public Dictionary<string, object> Fields = new Dictionary<string, object>();
    }

    /// <summary>
    /// スクリプトのオブジェクトを直列化するための入れ物
    /// </summary>
    [Serializable]
    public class RdrSerializeObject
    {
        private Dictionary<string, object> fields;

        public RdrSerializeObject(PObjectConstruct obj)
        {
            this.fields = new Dictionary<string, object>(obj.Fields);
        }

        /// <summary>
        /// エンジンに属するオブジェクトを作り直す
        /// </summary>
        public PObjectConstruct Create(ScriptEngine engine)
        {
            var obj = new PObjectConstruct(engine);
            foreach (var field in this.fields)
                obj.Fields[field.Key] = field.Value;
            return obj;
        }
    }
}
