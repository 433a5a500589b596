/*
 * Wraps a System.Net.Cookie so script code can read and change it through Japanese-named
 * properties. Every property forwards straight to the one wrapped Cookie, so changes made here are
 * seen by any other code that holds that same Cookie. The Cookie property hands the underlying
 * object back to .NET code.
 */
using System;
using System.Net;
using utopiat.Host;
using utopiat.Host.RdrQuant;
using System.IO;
using System.Reflection;
using Produire.Configuration;

namespace Produire
{
    /// <summary>
    /// クッキー
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class クッキー : IProduireClass
    {
        /// <summary>
        /// Set once by the constructor and never checked for null, so a null cookie makes every
        /// property access fail.
        /// </summary>
        private Cookie cookie;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public クッキー(Cookie cookie)
        {
            this.cookie = cookie;
        }

        /// <summary>
        /// クッキー
        /// </summary>
        public Cookie Cookie
        {
            get { return cookie; }
        }

        /// <summary>
        /// 値
        /// </summary>
        public string 内容
        {
            get { return cookie.Value; }
            set { cookie.Value = value; }
        }

        /// <summary>
        /// セキュア
        /// </summary>
        public bool セキュア状態
        {
            get { return cookie.Secure; }
            set { cookie.Secure = value; }
        }

        /// <summary>
        /// 有効期限
        /// </summary>
        public DateTime 有効期限
        {
            get { return cookie.Expires; }
            set { cookie.Expires = value; }
        }

        /// <summary>
        /// 失効
        /// </summary>
        public bool 失効
        {
            get { return cookie.Expired; }
            set { cookie.Expired = value; }
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public bool 破棄
        {
            get { return cookie.Discard; }
            set { cookie.Discard = value; }
        }
        /// <summary>
        /// バージョン
        /// </summary>
        public int バージョン
        {
            get { return cookie.Version; }
            set { cookie.Version = value; }
        }
        /// <summary>
        /// 作成日時
        /// </summary>
        public DateTime タイムスタンプ
        {
            // Read-only because there is nothing to forward a write to: Cookie sets its own time
            // stamp when it is created.
            get { return cookie.TimeStamp; }
        }
        /// <summary>
        /// コメント
        /// </summary>
        public string コメント
        {
            get { return cookie.Comment; }
            set { cookie.Comment = value; }
        }
        /// <summary>
        /// ドメイン
        /// </summary>
        public string アドレス
        {
            // Despite the name, this reads and writes the cookie's Domain, not a URL or host
            // address.
            get { return cookie.Domain; }
            set { cookie.Domain = value; }
        }
        /// <summary>
        /// ポート
        /// </summary>
        public string ポート
        {
            // The string is passed to Cookie.Port unchanged, so any format check or exception
            // comes from Cookie itself.
            get { return cookie.Port; }
            set { cookie.Port = value; }
        }
        /// <summary>
        /// パス
        /// </summary>
        public string パス
        {
            get { return cookie.Path; }
            set { cookie.Path = value; }
        }
        /// <summary>
        /// HTTPのみ
        /// </summary>
        public bool HTTPのみ
        {
            get { return cookie.HttpOnly; }
            set { cookie.HttpOnly = value; }
        }
    }

}
