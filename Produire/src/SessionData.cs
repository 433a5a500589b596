using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Produire;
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
        /// クッキー
        /// </summary>
        public Dictionary<string,object> Data = new Dictionary<string,object>();

        /// <summary>
        /// 値をセットする
        /// </summary>
        /// <param name="クッキー名">クッキー名</param>
        /// <param name="値">値</param>
        internal void SetValue(string クッキー名, object 値)
        {
            // Primitives, strings and null are stored as they are, so GetValue can return them
            // without any conversion.
            if (値 is ValueType || 値 is string || 値 == null)
            {
                this.Data[クッキー名] =値;
                return;
            }
            else if (値 is ISerializable)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    BinaryFormatter bformat = new BinaryFormatter();
                    bformat.Serialize(ms, 値);
                    byte[] data = ms.ToArray();
                    this.Data[クッキー名] = data;
                }
            }
            else if (値 is Produire.RuntimeModel.PObjectConstruct)
            {
                var oc = 値 as Produire.RuntimeModel.PObjectConstruct;
                using (MemoryStream ms = new MemoryStream())
                {
                    BinaryFormatter bformat = new BinaryFormatter();
                    // A script object is wrapped in RdrSerializeObject so that GetValue can
                    // rebuild it against the engine it is given.
                    bformat.Serialize(ms, new RdrSerializeObject(oc));
                    byte[] data = ms.ToArray();
                    this.Data[クッキー名] = data;
                }
            }
            else
            {
                // Any other type is refused here, so Data only ever holds value types, strings,
                // null or byte arrays.
                throw new ProduireException("この種類のオブジェクトは、セッション情報に登録できません。");
            }
        }

        /// <summary>
        /// 値を得る
        /// </summary>
        internal object GetValue(string 項目名, ScriptEngine engine)
        {
            object val;
            // A missing key returns null, the same result as a key that was stored with a null
            // value.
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
                    obj =  bformat.Deserialize(ms);
                }
                // Only wrapped script objects need the engine; other deserialized objects are
                // returned as they are.
                if (obj is Produire.RuntimeModel.RdrSerializeObject)
                {
                    var so=obj as Produire.RuntimeModel.RdrSerializeObject;
                    obj = so.Create(engine);
                }
                return obj;
            }
            // Stored values are only ever value types, strings, null or byte arrays, so reaching
            // this line means the stored value was null.
            return null;
        }


    }
}
