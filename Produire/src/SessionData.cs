/*
 * Holds one session's values by item name in a form that BinaryFormatter can store. SetValue keeps
 * value types, strings and null as they are, and turns ISerializable objects and script object
 * constructs into byte arrays. GetValue turns those arrays back into objects and rebuilds
 * constructs against the given script engine. Each read deserializes a fresh object, so changing a
 * returned object does not change the stored data until it is set again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Produire.Configuration;
using Produire.RuntimeModel;

namespace Produire
{
    /// <summary>
    /// セッションデータ保存コンテナ
    /// </summary>
    [Serializable]
    public class SessionData
    {
        public SessionData()
        {
        }

        /// <summary>
        /// GUID
        /// </summary>
        public string Guid;
        /// <summary>
        /// セッションの有効期限
        /// </summary>
        public DateTime Expires;
        /// <summary>
        /// 値 (項目名ごと)
        /// </summary>
        public Dictionary<string,object> Data = new Dictionary<string,object>();

        /// <summary>
        /// 値をセットする
        /// </summary>
        /// <param name="項目名">項目名</param>
        /// <param name="値">値</param>
        internal void SetValue(string 項目名, object 値)
        {
            // A null value is stored under the key, but GetValue returns null for it just as it
            // does for a missing key, so the two cannot be told apart.
            if (値 is ValueType || 値 is string || 値 == null)
            {
                this.Data[項目名] = 値;
                return;
            }
            else if (値 is ISerializable)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    BinaryFormatter bformat = new BinaryFormatter();
                    bformat.Serialize(ms, 値);
                    this.Data[項目名] = ms.ToArray();
                }
            }
            else if (値 is PObjectConstruct oc)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    BinaryFormatter bformat = new BinaryFormatter();
                    // Constructs are wrapped in RdrSerializeObject first, so that GetValue can
                    // recognise them after deserialization and rebuild them with an engine.
                    bformat.Serialize(ms, new RdrSerializeObject(oc));
                    this.Data[項目名] = ms.ToArray();
                }
            }
            else
            {
                // Reached by any other reference type, including types marked [Serializable] that
                // do not implement ISerializable.
                throw new ProduireException("この種類のオブジェクトは、セッション情報に登録できません。");
            }
        }

        /// <summary>
        /// 値を得る
        /// </summary>
        internal object GetValue(string 項目名, ScriptEngine engine)
        {
            object val;
            if (!this.Data.TryGetValue(項目名, out val))
                return null;
            if (val is ValueType || val is string)
            {
                return val;
            }
            else if (val is byte[])
            {
                object obj;
                using (MemoryStream ms = new MemoryStream(val as byte[]))
                {
                    BinaryFormatter bformat = new BinaryFormatter();
                    obj = bformat.Deserialize(ms);
                }
                if (obj is RdrSerializeObject so)
                {
                    obj = so.Create(engine);
                }
                return obj;
            }
            return null;
        }


    }
}
