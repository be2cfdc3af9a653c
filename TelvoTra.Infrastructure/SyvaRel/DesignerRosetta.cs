/*
 * Exposes native database, import, logic-execution and encryption routines as static methods. Most
 * public methods pair with a private CsCpp-prefixed wrapper that sends the matching extern
 * declaration of the nested DevToolNativeMethod class through the inherited NativeCall. String
 * inputs become byte arrays before crossing: UTF-8 for everything except the log path in Create.
 * GetDataDictionary, DirectLogicExec and UapEncrypt receive buffers that the native side
 * allocated. They copy each buffer into a managed array with Marshal.Copy and then pass the
 * pointer to CsCppFree.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.Linq;
using System;

namespace SyvaRel
{
    // C# to C++ Interface Library
    // Rosetta Stone
    public class DesignerRosetta : WindowsRosetta 
    {
        // ファイル出力先ディレクトリ
        public static string RES_DIR = "resource";
        public static string TMP_FILE_EXT =".$$$";

        /// <summary>
        /// C++側で確保したメモリを解放するためのラップメソッド.
        /// </summary>
        /// <param name="pTarget"></param>
        /// <returns></returns>
        private static int CsCppFree(IntPtr pTarget)
        {
            // Callers reach this only after Marshal.Copy has taken the bytes, so the copy must
            // always come before the release. The native status it returns is dropped by every
            // caller here.
            return NativeCall(() => DevToolNativeMethod.CsCppFree(pTarget));
        }

        /// <summary>
        /// C++環境の初期化
        /// .dllをロードして実体のクラスを初期化する。
        /// </summary>
        /// <param name="logFilePath"></param>
        /// <returns></returns>
        public static int Create(string logFilePath)
        {
            // The log path uses the Shift_JIS code page while every other string here is UTF-8, so
            // the native side must read the two byte arrays under different encodings.
            var logFilePathBytes = Encoding.GetEncoding("Shift_JIS").GetBytes(logFilePath);
            // The runtime's text form of the operating system version is sent as UTF-8 bytes
            // alongside the log path.
            var osVersionBytes = Encoding.UTF8.GetBytes(Environment.OSVersion.ToString());
            return CsCppCreate(logFilePathBytes, osVersionBytes, 1);
        }

        /// <summary>
        /// RUNTIME startup as a developer tool DB server.
        /// </summary>
        /// <param name="pairingCode"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        private static int CsCppDevEnvStartServer(byte[] pairingCode, int port)
        {
            return NativeCall(() => DevToolNativeMethod.CsCppDevEnvStartServer(pairingCode, port));
        }
        /// <summary>
        /// RUNTIME startup as a developer tool DB server.  
        /// </summary>
        /// <param name="pairingCode"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public static int DevEnvStartServer(string pairingCode, int port)
        {
            // The pairing code crosses as raw UTF-8 bytes, and the port is passed through
            // unchanged.
            var pairingCodeBytes = Encoding.UTF8.GetBytes(pairingCode);
            return CsCppDevEnvStartServer(pairingCodeBytes, port);
        }

        /// <summary>
        /// This wrapper and the table, transaction, test and logic wrappers below return the native
        /// status code unchanged, so its meaning is decided by the native side.
        /// </summary>
        private static int CsCppCreateTblExec()
        {
            return NativeCall(() => DevToolNativeMethod.CsCppCreateTblExec());
        }
        public static int CreateTblExec()
        {
            return CsCppCreateTblExec();
        }

        private static int CsCppDropTblExec()
        {
            return NativeCall(() => DevToolNativeMethod.CsCppDropTblExec());
        }
        
        public static int DropTblExec()
        {
            return CsCppDropTblExec();
        }

        private static int CsCppExecSql(byte[] sql, int length)
        {
            return NativeCall(() => DevToolNativeMethod.CsCppExecSql(sql, length));
        }
        public static int ExecSql(string sql)
        {
            // The byte count is sent instead of sql.Length because UTF-8 widens non-ASCII text:
            // "選択" is 2 characters but 6 bytes, so passing 2 would cut the statement short.
            var sqlBytes = Encoding.UTF8.GetBytes(sql);
            return CsCppExecSql(sqlBytes, sqlBytes.Length);
        }

        private static int CsCppGetDataDictionary(byte[] objectType, byte[] objectName, out IntPtr pResult, out int iResultLength)
        {
            // A lambda cannot capture out parameters, so the native call writes into these locals,
            // which are then copied to pResult and iResultLength.
            IntPtr pRet = IntPtr.Zero;
            int iRetLen = 0;
            int intRet = NativeCall(() => DevToolNativeMethod.CsCppGetDataDictionary(objectType, objectName, out pRet, out iRetLen));
            pResult = pRet;
            iResultLength = iRetLen;
            return intRet;
        }

        public static string GetDataDictionary(string objectType, string objectName)
        {
            byte[] byteData = null;
            var typBytes = Encoding.UTF8.GetBytes(objectType);
            var nameBytes = Encoding.UTF8.GetBytes(objectName);
            var res = CsCppGetDataDictionary(typBytes, nameBytes
                                    , out IntPtr pResult, out int resultLen);
            // Text comes back only when the status is non-negative and the length positive. For
            // example, status 0 with length 12 copies 12 bytes, while status -1 or length 0 leaves
            // byteData null so the method returns null.
            if ((res >= 0) && (resultLen > 0))
            {
                // string型へ変換
                byteData = new byte[resultLen];
                Marshal.Copy(pResult, byteData, 0, resultLen);
            }
            // The release runs on both branches, passing whatever pointer the native side set,
            // even when no bytes were copied.
            CsCppFree(pResult);

            if (byteData != null)
            {
                // The native buffer is read as UTF-8, the same encoding used for the object type
                // and name sent in.
                return Encoding.UTF8.GetString(byteData);
            }
            return null;
        }

        private static int CsCppBeginTransaction()
        {
            return NativeCall(() => DevToolNativeMethod.CsCppBeginTransaction());
        }
        public static int BeginTransaction()
        {
            return CsCppBeginTransaction();
        }

        private static int CsCppCommitTransaction()
        {
            return NativeCall(() => DevToolNativeMethod.CsCppCommitTransaction());
        }
        
        public static int CommitTransaction()
        {
            return CsCppCommitTransaction();
        }
       
        private static int CsCppRollbackTransaction()
        {
            return NativeCall(() => DevToolNativeMethod.CsCppRollbackTransaction());
        }
        public static int RollbackTransaction()
        {
            return CsCppRollbackTransaction();
        }

        private static int CsCppImportProjectBinary(byte[] b, int size)
        {
            return NativeCall(() => DevToolNativeMethod.CsCppImportProjectBinary(b, size));
        }
        /// <summary>
        /// For an array, Count() equals Length. A null array throws ArgumentNullException before
        /// any native call. The void signature drops the native status, and the form, table and
        /// method imports below follow the same pattern keyed by an id.
        /// </summary>
        public static void ImportProjectBinary(byte[] b)
        {
            CsCppImportProjectBinary(b, b.Count());
        }

        private static int CsCppImportFormBinary(long formId, byte[] b, int size)
        {
            return NativeCall(() => DevToolNativeMethod.CsCppImportFormBinary(formId, b, size));
        }
        public static void ImportFormBinary(long formId, byte[] b)
        {
            CsCppImportFormBinary(formId, b, b.Count());
        }

        private static int CsCppImportTableBinary(long tableId, byte[] b, int size)
        {
            return NativeCall(() => DevToolNativeMethod.CsCppImportTableBinary(tableId, b, size));
        }
        public static void ImportTableBinary(long tableId, byte[] b)
        {
            CsCppImportTableBinary(tableId, b, b.Count());
        }

        private static int CsCppImportMethodBinary(long methodId, byte[] b, int size)
        {
            return NativeCall(() => DevToolNativeMethod.CsCppImportMethodBinary(methodId, b, size));
        }
        public static void ImportMethodBinary(long methodId, byte[] b)
        {
            CsCppImportMethodBinary(methodId, b, b.Count());
        }


        /// <summary>
        /// 実行結果が取得できる。
        /// ResultSet(binary 形式)
        /// MessageList(json 形式)
        /// </summary>
        /// <param name="logicId"></param>
        /// <param name="pByte"></param>
        /// <param name="size"></param>
        /// <param name="pExt"></param>
        /// <param name="sizeExt"></param>
        /// <returns></returns>
        private static int CsCppDirectLogicExec(long logicId, out IntPtr pByte, ref int size, out IntPtr pExt, ref int sizeExt)
        {
            IntPtr pB = IntPtr.Zero;
            // Both sizes are ref, so whatever the caller holds goes in as the initial value and
            // the native result comes back through these locals, which the lambda can capture
            // where ref parameters cannot.
            int sz = size;
            IntPtr pE = IntPtr.Zero;
            int szE = sizeExt;
            int intRet = NativeCall(() => DevToolNativeMethod.CsCppDirectLogicExec(logicId, out pB, ref sz, out pE, ref szE));
            pByte = pB;
            size = sz;
            pExt = pE;
            sizeExt = szE;
            return intRet;
        }
        /// <summary>
        /// ロジック実行
        /// </summary>
        /// <param name="llLogicId"></param>
        public static string[] DirectLogicExec(long llLogicId)
        {
            // Slot 0 carries the result-set buffer and slot 1 the extension buffer. A slot stays
            // null when the native side reports length 0.
            string[] resStr = new string[2];

            int resb = 0;
            int resEx = 0;
            // Both lengths start at 0, so a native call that never sets them yields two null
            // slots.
            CsCppDirectLogicExec(llLogicId, out IntPtr pt, ref resb, out IntPtr ptEx, ref resEx);
            // The array is sized before the length check, so a zero length just makes an empty
            // array that is never copied into.
            byte[] bRet = new byte[resb];
            if (resb > 0)
            {
                Marshal.Copy(pt, bRet, 0, resb);
                // BitConverter.ToString renders bytes as hyphen-separated hex pairs, e.g. 0x01
                // 0xAB becomes "01-AB". Callers must parse hex pairs, not decode text, even for
                // the message list.
                resStr[0] = BitConverter.ToString(bRet);
                CsCppFree(pt);
            }
            if (resEx > 0)
            {
                byte[] bRetEx = new byte[resEx];
                // Each native buffer is copied, then released with CsCppFree, as GetDataDictionary
                // and UapEncrypt do.
                Marshal.Copy(ptEx, bRetEx, 0, resEx);
                // The extension buffer is rendered in the same hex-pair form as slot 0.
                resStr[1] = BitConverter.ToString(bRetEx);
                CsCppFree(ptEx);
            }
            return resStr;
        }

        private static int CsCppLogicExec(long logicId)
        {
            return NativeCall(() => DevToolNativeMethod.CsCppLogicExec(logicId));
        }

        /// <summary>
        /// ロジック実行
        /// </summary>
        /// <param name="llLogicId"></param>
        public static void LogicExec(long llLogicId)
        {
            // Unlike DirectLogicExec, no buffers come back, and the native status is dropped by
            // the void signature.
            CsCppLogicExec(llLogicId);
        }

        private static int CsCppTest(int x)
        {
            return NativeCall(() => DevToolNativeMethod.CsCppTest(x));
        }

        /// <summary>
        /// 実行テスト
        /// </summary>
        public static int Test(int x)
        {
            return CsCppTest(x);
        }

        private static int CsCppTestFill()
        {
            return NativeCall(() => DevToolNativeMethod.CsCppTestFill());
        }

        /// <summary>
        /// 戻り値テスト
        /// </summary>
        /// <returns></returns>
        public static int TestFill()
        {
            return CsCppTestFill();
        }

        private static void CsCppStrTest(int x, StringBuilder lpBuf)
        {
            NativeCall(() => DevToolNativeMethod.CsCppStrTest(x, lpBuf));
        }

        /// <summary>
        /// 文字列テスト
        /// </summary>
        /// <returns></returns>
        public static void StrTest(int x)
        {
            // The StringBuilder is marshalled as a writable native buffer with room for 256
            // characters.
            var interopStr = new StringBuilder(256);
            CsCppStrTest(x, interopStr);

        }

        private static void CsCppStructTest(int x, [In, Out] TestStruct[] pa)
        {
            NativeCall(() => DevToolNativeMethod.CsCppStructTest(x, pa));
        }

        /// <summary>
        /// 構造体テスト
        /// </summary>
        /// <returns></returns>
        public static void StructTest(int x)
        {
            // Elements 1 to 4 keep default values, id 0 and a null mes, and only element 0 carries
            // text. The [In, Out] marking copies native changes to the array back after the call.
            TestStruct[] testData = new TestStruct[5];
            testData[0].mes = "てすとてすと";
            CsCppStructTest(1, testData);
        }

        private static int CsCppExecLogicTest()
        {
            return NativeCall(() => DevToolNativeMethod.CsCppExecLogicTest());
        }

        /// <summary>
        /// 実行テスト
        /// </summary>
        public static void ExecLogicTest()
        {
            CsCppExecLogicTest();
        }

        private static int CsCppKTest()
        {
            return NativeCall(() => DevToolNativeMethod.CsCppKTest());
        }

        public static void KTest()
        {
            CsCppKTest();
        }

        private static bool CsCppUapEncrypt(byte[] src, int dataLen, out IntPtr dest, out int destLen)
        {
            IntPtr _dest = IntPtr.Zero;
            // The native return value is the output length itself. Zero is the only value treated
            // as failure.
            destLen = NativeCall(() => DevToolNativeMethod.CsCppUapEncrypt(src, dataLen, out _dest));
            dest = _dest;
            return destLen != 0;
        }

        public static byte[] UapEncrypt(byte[] src)
        {
            byte[] dest = null;
            IntPtr destPtr;
            int destLen;
            bool ret = CsCppUapEncrypt(src, src.Length, out destPtr, out destLen);
            // A zero length returns null without reading destPtr or calling CsCppFree.
            if (!ret)
            {
                return null;
            }
            dest = new byte[destLen];
            // Exactly destLen bytes are copied before the native buffer is released, so the
            // returned array is independent of native memory.
            Marshal.Copy(destPtr, dest, 0, destLen);
            CsCppFree(destPtr);

            return dest;
        }

        /// <summary>
        /// Every declaration binds to the export named by EntryPoint in the same native library.
        /// They use DllImport's default ANSI character set, which governs the StringBuilder and
        /// string marshalling below.
        /// </summary>
        private class DevToolNativeMethod
        {
            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppFree")]
            public static extern int CsCppFree(IntPtr pTarget);

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppDevEnvStartServer")]
            public static extern int CsCppDevEnvStartServer(byte[] pairingCode, int port);

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppCreateTblExec")]
            public static extern int CsCppCreateTblExec();

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppDropTblExec")]
            public static extern int CsCppDropTblExec();

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppExecSql")]
            public static extern int CsCppExecSql(byte[] sql, int length);

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppBeginTransaction")]
            public static extern int CsCppBeginTransaction();

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppGetDataDictionary")]
            public static extern int CsCppGetDataDictionary(byte[] objectType, byte[] objectName, out IntPtr pResult, out int iResultLength);

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppCommitTransaction")]
            public static extern int CsCppCommitTransaction();

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppRollbackTransaction")]
            public static extern int CsCppRollbackTransaction();

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppImportProjectBinary")]
            public static extern int CsCppImportProjectBinary(byte[] b, int size);

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppImportFormBinary")]
            public static extern int CsCppImportFormBinary(long formId, byte[] b, int size);

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppImportTableBinary")]
            public static extern int CsCppImportTableBinary(long tableId, byte[] b, int size);

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppImportMethodBinary")]
            public static extern int CsCppImportMethodBinary(long methodId, byte[] b, int size);

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppDirectLogicExec")]
            public static extern int CsCppDirectLogicExec(long logicId, out IntPtr pByte, ref int size, out IntPtr pExt, ref int sizeExt);

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppLogicExec")]
            public static extern int CsCppLogicExec(long logicId);

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppTest")]
            public static extern int CsCppTest(int x);

            /// <summary>
            /// Under the default ANSI character set, the builder's text crosses as single- or
            /// multi-byte characters, not UTF-16.
            /// </summary>
            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppStrTest")]
            public static extern void CsCppStrTest(int x, StringBuilder lpBuf);

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppTestFill")]
            public static extern int CsCppTestFill();

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppStructTest")]
            public static extern void CsCppStructTest(int x, [In, Out] TestStruct[] pa);

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppExecLogicTest")]
            public static extern int CsCppExecLogicTest();

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppKTest")]
            public static extern int CsCppKTest();

            [DllImport("CsCppBridge.dll", EntryPoint = "CsCppUapEncrypt")]
            public static extern int CsCppUapEncrypt(byte[] src, int dataLen, out IntPtr dest);
        }

        /// <summary>
        /// As a C# struct it has sequential layout, so the native side sees an int followed by a
        /// pointer to a null-terminated ANSI string for mes.
        /// </summary>
        public struct TestStruct
        {
            public int id;
            [MarshalAs(UnmanagedType.LPStr)]
            public string mes;
        }
    }
}
