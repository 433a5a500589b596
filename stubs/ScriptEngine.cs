// スタンドイン: スクリプトエンジン (.rdr ページスクリプトを実行する言語ランタイム) の代わり。
// 言語は解釈せず、呼ばれるメンバーだけを持つ。ページの本文をそのまま出力に書く。
using System;
using System.IO;

namespace utopiat.Host
{
}

namespace utopiat.Host.RdrQuant
{
}

namespace Produire.Configuration
{
}

namespace Produire
{
    /// <summary>
    /// スクリプトから使えるクラスの目印
    /// </summary>
    public interface IProduireClass
    {
    }

    /// <summary>
    /// スクリプトの実行時エラー
    /// </summary>
    public class ProduireException : Exception
    {
        public ProduireException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// スクリプトエンジン
    /// </summary>
    public class ScriptEngine
    {
        /// <summary>
        /// ページスクリプトを実行し、結果を出力に書く (スタンドインは本文をそのまま書く)
        /// </summary>
        public void Run(string fileName, SessionData session, TextWriter output)
        {
            output.Write(File.ReadAllText(fileName));
        }
    }
}
