/*
 * Batches, encrypts and sends server requests and routes each reply back to the Work that asked
 * for it. Get enqueues a QueuedRequest; StartLoop, run as a coroutine, drains the queue into one
 * batch for StartDownload. StartDownload encodes it as JSON with nonce and session id, encrypts it
 * with a fresh IV, posts it and waits up to the timeout. ProcessResponse decrypts and checks the
 * reply, returning the per-request messages, an int error code or a halt instruction, which
 * StartDownload matches by position or handles by halting, refreshing or re-queuing. GetImmediate
 * bypasses the queue.
 */
using System;
using UnityEngine;

internal static class WebServiceRequest2 {
    /// <summary>
    /// Pairs one request's fields with the Work its caller waits on; CanSend admits it only while
    /// that Work is still in Created status, so StartDownload drops requests whose Work has already
    /// moved on.
    /// </summary>
    private class QueuedRequest : System.IComparable {
        public Work<System.Collections.Hashtable> Work;
        public System.Collections.Hashtable Fields;
        /// <summary>
        /// When true, the Work is halted on session-expiry and timeout errors even though the
        /// request is re-queued; when false it is left pending so the re-queued request can be sent
        /// again.
        /// </summary>
        public bool InvalidateOnNetworkError;

        public QueuedRequest(System.Collections.Hashtable ht)
        {
            InvalidateOnNetworkError = true;
            Fields = ht;
            Work = new Work<System.Collections.Hashtable>();
        }
        public QueuedRequest(System.Collections.Hashtable ht, bool invalidateOnNetworkError)
        {
            InvalidateOnNetworkError = invalidateOnNetworkError;
            Fields = ht;
            Work = new Work<System.Collections.Hashtable>();
        }
        public bool CanSend()
        {
            return Work.Status == WorkStatus.Created;
        }
        /// <summary>
        /// CheckErrorField returns 1 when hibakod is missing or not a double, and only that case
        /// halts the Work, with message "1"; any other code, zero or not, makes the whole message
        /// table the result.
        /// </summary>
        public void Process(System.Collections.Hashtable ht)
        {
            int errorCode = CheckErrorField(ht);
            if (errorCode == 1)
            {
                Work.MarkHalted(errorCode.ToString());
                return;
            }
            Work.Result = ht;
        }

        /// <summary>
        /// Orders requests by their action number; both action values are unboxed straight to int.
        /// </summary>
        public int CompareTo(object obj)
        {
            return ((int)Fields["action"]).CompareTo((int)((QueuedRequest)obj).Fields["action"]);
        }

    }

    /// <summary>
    /// Used both to encrypt requests and to decrypt replies; its UTF-8 bytes become the Rijndael
    /// key, so their count must be a key size Rijndael accepts.
    /// </summary>
    private const string key = "YOUR_32_BYTE_ENCRYPTION_KEY_HERE";
    /// <summary>
    /// Measured in Time.time, which follows Time.timeScale, so the wait does not advance while the
    /// game runs at a time scale of zero.
    /// </summary>
    private const float REQUEST_TIMEOUT = 20f;

    public static bool UseSSL = true;
    /// <summary>
    /// Copied from the X-MSERVER header of each successful reply and echoed on later requests;
    /// reset to empty when a reply lacks it, which stops the header from being sent.
    /// </summary>
    public static string MHeader;
    public static string _url = "api.gameserver.example/zalvora";
    /// <summary>
    /// The scheme is chosen on every read, so changing UseSSL affects the next request.
    /// </summary>
    public static string url {
        get {
            if (UseSSL) {
                return "https://" + _url;
            }
            return "http://" + _url;
        }
    }
    /// <summary>
    /// Work of the latest GetImmediate request, handed back to later calls unless a new request is
    /// started.
    /// </summary>
    private static Work<System.Collections.Hashtable> loginWork = null;
    private static int requestCounter = 0;
    /// <summary>
    /// Only queues the request; it is sent when StartLoop next drains the queue, together with
    /// everything else queued by then.
    /// </summary>
    public static Work<System.Collections.Hashtable> Get(System.Collections.Hashtable param, bool invalidateOnError = true)
    {
        var queuedRequest = new QueuedRequest(param, invalidateOnError);
        _queuedRequests.Enqueue(queuedRequest);
        return queuedRequest.Work;
    }
    /// <summary>
    /// Sends one request at once, outside the queue. A new request starts if none exists, the last
    /// one completed, or fewer than two have been started; otherwise the last Work is returned.
    /// Example: the first two calls each start a request (counter 0, then 1), and a third call
    /// while the second is pending or halted returns the second's Work.
    /// </summary>
    public static Work<System.Collections.Hashtable> GetImmediate(System.Collections.Hashtable param) {

        if (loginWork == null || loginWork.Status == WorkStatus.RanToCompletion || requestCounter < 2)
        {
            var queuedRequest = new QueuedRequest(param);
            Work.Do(StartDownload(new QueuedRequest[] { queuedRequest }));
            loginWork = queuedRequest.Work;
            requestCounter++;
        }
        return loginWork;
    }
    private static System.Collections.Generic.Queue<QueuedRequest> _queuedRequests = new System.Collections.Generic.Queue<QueuedRequest>(10);

    /// <summary>
    /// Only requests that pass CanSend go into the payload, yet the error handling below halts or
    /// re-queues every entry of requests, skipped ones included.
    /// </summary>
    private static System.Collections.IEnumerator StartDownload(QueuedRequest[] requests) {
        System.Collections.Generic.List<System.Collections.Hashtable> payloadList = new System.Collections.Generic.List<System.Collections.Hashtable>();
        System.Collections.Generic.List<QueuedRequest> sentRequests = new System.Collections.Generic.List<QueuedRequest>();
        for (int i = 0; i < requests.Length; ++i) {
            var currentRequest = requests[i];
            Utils.Printf("Request status: {0}", currentRequest.Work.Status);
            
            if (currentRequest.CanSend()) {
                payloadList.Add(currentRequest.Fields);
                sentRequests.Add(currentRequest);
            }
        }

        System.Collections.Hashtable[] payload = payloadList.ToArray();

        // An empty batch sends nothing and touches no Work.
        if (payload.Length == 0) {
            yield break;
        }

        // The envelope always carries the nonce and the messages array; session_id is added only
        // once the user has a non-empty one.
        System.Collections.Hashtable message = new System.Collections.Hashtable();
        message["nonce"] = MusiLocalUser.LocalUser.Nonce;
        message["messages"] = payload;

        if (!string.IsNullOrEmpty(MusiLocalUser.LocalUser.SessionId)) {
            message["session_id"] = MusiLocalUser.LocalUser.SessionId;
        }
        string json = MiniJSON.jsonEncode(message);

        string iv;
        // A new random IV is made for each call and returned as Base64; the body is Base64
        // ciphertext and the IV travels in the X-IV header.
        byte[] encrypted = EncryptStringToBytes(json, key, out iv);

        System.Collections.Generic.Dictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string>();
        headers["X-IV"] = iv;
        if (!string.IsNullOrEmpty(MHeader)) {
            headers["X-MSERVER"] = MHeader;
        }
        
        using (WWW request = new WWW(url, encrypted, headers)) {
            float startTime = Time.time;
            // Polls once per frame until the download finishes or REQUEST_TIMEOUT passes; leaving
            // the using block disposes the WWW, so an unfinished download is abandoned there.
            while (!request.isDone && Time.time <= startTime + REQUEST_TIMEOUT) {
                yield return null;
            }
            object processResult = ProcessResponse(request, json, payload.Length);
            // ProcessResponse has already checked that the list length equals payload.Length, so
            // the nth message answers the nth request in sentRequests.
            if (processResult is System.Collections.ArrayList) {
                System.Collections.ArrayList batched = (System.Collections.ArrayList) processResult;
                int i = 0;
                foreach (System.Collections.Hashtable hTable in batched) {
                    sentRequests[i].Process(hTable);
                    i++;
                }
            } else if (processResult is int) {
                int errorCode = (int)processResult;
                bool invalidateRequests = true;
                string errorMessage;

                // Codes come from ProcessResponse: 408 for transport failure or timeout, 406 for a
                // session mismatch, otherwise the server's hibakod; a reply without hibakod
                // arrives as 1 and falls to "Unknown error".
                switch (errorCode) {
                    case 400:
                        Cache3.Update<MusiLocalUser>(() => Cache3.GetLocalUser());
                        errorMessage = "Nonce mismatch";
                        break;
                    // Session expiry leaves requests pending by default while ReconnectAndSend
                    // refreshes the local user and re-queues all of them.
                    case 401:
                        invalidateRequests = false;
                        Work.Do(ReconnectAndSend(requests));
                        errorMessage = "Session expired";
                        break;
                    case 403:
                        MeldeNor.Networking.NetworkController.Current.Blocked = true;
                        errorMessage = "Forbidden. You don't have permission to access this server";
                        break;
                    case 406:
                        Cache3.Update<MusiLocalUser>(() => Cache3.GetLocalUser());
                        errorMessage = "Protocol error. The session id recieved differs.";
                        break;
                    // Timeouts re-queue every request at once and ask the network controller to
                    // test connectivity; StartLoop then waits for Online status before sending
                    // again.
                    case 408:
                        invalidateRequests = false;
                        if (!Utils.IsEmptyOrWhiteSpace(request.error)) {
                            errorMessage = request.error;
                        } else {
                            errorMessage = "Request timed out";
                        }
                        MeldeNor.Networking.NetworkController.Current.TestNetwork();
                        for (int i = 0; i < requests.Length; ++i) {
                            _queuedRequests.Enqueue(requests[i]);
                        }
                        break;
                    default:
                        errorMessage = "Unknown error";
                        break;
                }

                string serverError = string.Format("Server Error {0}: {1}", errorCode, errorMessage);
                
                // With invalidateRequests false, only requests created with
                // InvalidateOnNetworkError true are halted; they are still re-queued after a 401
                // or 408, but CanSend then drops them, so only requests made with Get(param,
                // false) stay eligible to be resent.
                if (invalidateRequests) {
                    for (int i = 0; i < requests.Length; ++i) {
                        requests[i].Work.MarkHalted(serverError);
                    }
                } else {
                    for (int i = 0; i < requests.Length; ++i) {
                        if (requests[i].InvalidateOnNetworkError) {
                            requests[i].Work.MarkHalted(serverError);
                        }
                    }
                }
                
                Work.Halt(serverError);
            } else if (processResult is WorkInstruction) {
                // A halt instruction from ProcessResponse (parse, JSON or count errors) halts
                // every request with its text and is yielded as the outcome of this download.
                for (int i = 0; i < requests.Length; ++i) {
                    requests[i].Work.MarkHalted(processResult.ToString());
                }
                yield return processResult;
            } else {
                yield break;
            }
        }
    }

    /// <summary>
    /// Waits for the local user refresh to finish, then queues the same request objects again;
    /// their Works are not replaced, so callers keep waiting on them.
    /// </summary>
    private static System.Collections.IEnumerator ReconnectAndSend(
        QueuedRequest[] requests)
    {
        yield return Cache3.Update<MusiLocalUser>(() => Cache3.GetLocalUser());
        for (int i = 0; i < requests.Length; ++i)
        {
            _queuedRequests.Enqueue(requests[i]);
        }
    }

    private static bool _first = true;
    /// <summary>
    /// Returns one of three things: the messages ArrayList on success, an int error code, or a
    /// WorkInstruction from FormatHalt. Checks run in this order: transport (408), body and IV
    /// header, decryption and JSON, error field, session id, then the messages list, its size and
    /// entry types.
    /// </summary>
    private static object ProcessResponse(WWW request, string sent, int sentCount) {
        bool isFirstResponse = _first;
        _first = false;
        if (!request.isDone) {
            return 408;
        }

        if (!Utils.IsEmptyOrWhiteSpace(request.error)) {
            return 408;
        }

        if (Utils.IsEmptyOrWhiteSpace(request.text)) {
            return FormatHalt(WebServiceErrorType.ParseError, sent, "Server responded with an empty message!");
        }

        if (!request.responseHeaders.ContainsKey("X-IV")) {
            return FormatHalt(WebServiceErrorType.ParseError, sent, "Server response does not contain an IV header");
        }

        if (Utils.IsEmptyOrWhiteSpace(request.responseHeaders["X-IV"])) {
            return FormatHalt(WebServiceErrorType.ParseError, sent, "Server response contains an empty IV header");
        }

        System.Collections.Hashtable ht;
        string decrypted;
        try {
            decrypted = DecryptStringFromBytes(request.text, key, request.responseHeaders["X-IV"]);
            ht = decrypted.hashtableFromJson();
        } catch (System.Exception ex) {
            return FormatHalt(WebServiceErrorType.ParseError, sent, ex.Message, request.text, ex);
        }

        // The nonce advances whenever decryption and parsing did not throw, even if the table then
        // turns out null or carries an error code.
        MusiLocalUser.LocalUser.Nonce++;

        if (ht == null) {
            return FormatHalt(WebServiceErrorType.JsonError, sent, MiniJSON.getLastErrorSnippet());
        }

        // The error field is checked before the session id, so a code such as 401 is reported even
        // when the reply's session does not match.
        int errorCode = CheckErrorField(ht);
        if (errorCode != 0) {
            return errorCode;
        }

        // A null local session counts as empty, so before login the reply must carry an empty
        // session_id; Equals on a string also requires the reply value to be a string.
        if (!ht.ContainsKey("session_id") || !(MusiLocalUser.LocalUser.SessionId ?? string.Empty).Equals(ht["session_id"])) {
            Debug.Log(ht["session_id"]);
            Debug.Log(MusiLocalUser.LocalUser.SessionId);
            Debug.Log((object) MusiLocalUser.LocalUser.SessionId == ht["session_id"]);
            return 406;
        }

        
        if (!ht.ContainsKey("messages")) {
            return FormatHalt(WebServiceErrorType.ParseError, sent, "Server response does not contain a 'messages' field");
        }

        

        System.Collections.ArrayList messages = ht["messages"] as System.Collections.ArrayList;
        if (messages == null) {
            return FormatHalt(WebServiceErrorType.ParseError, sent, "'messages' field is not a ArrayList");
        }

        string logText = decrypted;
        
        // Exactly one message per sent request is required, since StartDownload pairs them by
        // position; any other count halts the batch.
        if (messages.Count != sentCount) {
            return FormatHalt(WebServiceErrorType.ResponseCountMismatch, sent, string.Empty, logText);
        }

        if (LinqHack.LinqUtils.Any(LinqHack.LinqUtils.Cast<object>(messages), message => !(message is System.Collections.Hashtable)))
        {
            return FormatHalt(WebServiceErrorType.ParseError, sent, "'messages' contains a non hashtable entry", decrypted);
        }
        if (request.responseHeaders.ContainsKey("X-MSERVER"))
        {
            MHeader = request.responseHeaders["X-MSERVER"];
        } else
        {
            MHeader = string.Empty;
        }
        return messages;
    }

    /// <summary>
    /// Formats a value for logging; collections get their count appended, so a three-item ArrayList
    /// prints as System.Collections.ArrayList(3x).
    /// </summary>
    private static string ValueToString(object obj) {
        System.Collections.ICollection collection = obj as System.Collections.ICollection;

        if (collection != null) {
            return string.Format("{0}({1}x)", obj, collection.Count);
        }

        return obj.ToString();
    }

    /// <summary>
    /// Pads the text with spaces to a multiple of 16 measured from its UTF-8 byte count, matching
    /// Rijndael's default 16-byte block, encrypts with zero padding and a fresh IV, and returns the
    /// UTF-8 bytes of the Base64 ciphertext. Example: a 20-byte ASCII JSON string gives
    /// ceil(20/16)·16 = 32, so 12 spaces are appended.
    /// </summary>
    private static byte[] EncryptStringToBytes(string plainText, string key, out string IV) {
        if (plainText == null || plainText.Length <= 0)
            throw new System.ArgumentNullException("plainText");

        int padding = (int)(System.Math.Ceiling(System.Text.Encoding.UTF8.GetByteCount(plainText) / 16f) * 16);
        plainText = plainText.PadRight(padding,' ');

        using (System.Security.Cryptography.RijndaelManaged rijAlg = new System.Security.Cryptography.RijndaelManaged()) {
            rijAlg.Padding = System.Security.Cryptography.PaddingMode.Zeros;
            rijAlg.Key = System.Text.Encoding.UTF8.GetBytes(key);
            rijAlg.GenerateIV();
            IV = Convert.ToBase64String(rijAlg.IV);
            System.Security.Cryptography.ICryptoTransform encryptor = rijAlg.CreateEncryptor();

            using (System.IO.MemoryStream msEncrypt = new System.IO.MemoryStream()) {
                using (System.Security.Cryptography.CryptoStream csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, encryptor, System.Security.Cryptography.CryptoStreamMode.Write)) {
                    using (System.IO.StreamWriter swEncrypt = new System.IO.StreamWriter(csEncrypt)) {
                        //Write all data to the stream.
                        swEncrypt.Write(plainText);
                    }
                }

                // The buffer is read only after the CryptoStream has been disposed, which writes
                // the final block into it.
                return System.Text.Encoding.UTF8.GetBytes(Convert.ToBase64String(msEncrypt.ToArray()));
            }
        }
    }

    /// <summary>
    /// Reverses EncryptStringToBytes from Base64 ciphertext and a Base64 IV with no padding
    /// removal, so any filler the sender appended stays at the end of the returned string and
    /// reaches the JSON parser; malformed Base64 throws, which ProcessResponse turns into a
    /// ParseError halt.
    /// </summary>
    private static string DecryptStringFromBytes(string cipherText, string key, string IV) {
        if (cipherText == null) {
            throw new System.ArgumentNullException("cipherText");
        }
        if (cipherText.Length <= 0) {
            throw new System.ArgumentException("cipherText can't be empty", "cipherText");
        }
        if (key == null) {
            throw new System.ArgumentNullException("key");
        }
        if (key.Length <= 0) {
            throw new System.ArgumentException("key can't be empty", "key");
        }

        string plaintext;

        using (System.Security.Cryptography.RijndaelManaged rijAlg = new System.Security.Cryptography.RijndaelManaged()) {
            rijAlg.Padding = System.Security.Cryptography.PaddingMode.None;
            using (System.Security.Cryptography.ICryptoTransform decryptor = rijAlg.CreateDecryptor(System.Text.Encoding.UTF8.GetBytes(key), Convert.FromBase64String(IV))) {
                using (System.IO.MemoryStream msDecrypt = new System.IO.MemoryStream(Convert.FromBase64String(cipherText))) {
                    using (System.Security.Cryptography.CryptoStream csDecrypt = new System.Security.Cryptography.CryptoStream(msDecrypt, decryptor, System.Security.Cryptography.CryptoStreamMode.Read)) {
                        using (System.IO.StreamReader srDecrypt = new System.IO.StreamReader(csDecrypt)) {
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
        }

        return plaintext;
    }

    private static WorkInstruction FormatHalt(WebServiceErrorType type, string json, string message = "", string serverResponse = "", System.Exception ex = null) {
        return Work.Halt(FormatError(type, json, message, serverResponse, ex));
    }

    /// <summary>
    /// Placeholders 2 and 3 are appended only when a server response or an exception is present,
    /// while the request JSON always follows. Example: a ParseError with neither gives "WebService
    /// error 'ParseError': Details: '…'" and then the JSON on the next lines.
    /// </summary>
    private static string FormatError(WebServiceErrorType type, string json, string message = "", string serverResponse = "", System.Exception ex = null) {
        string formatted = "WebService error '{0}': Details: '{1}'";
        if (!Utils.IsEmptyOrWhiteSpace(serverResponse)) {
            formatted += "; Server response: '{2}'";
        }
        if (ex != null) {
            formatted += "; Exception: '{3}'";
        }
        formatted += "\nRequest JSON was:\n{4}";

        return string.Format(formatted, type, message, serverResponse, ex, json);
    }

    /// <summary>
    /// Returns 1 when hibakod is missing or not a double, otherwise its value as int, so 1 stands
    /// both for that code and for an absent field.
    /// </summary>
    private static int CheckErrorField(System.Collections.Hashtable ht) {
        if (ht["hibakod"] == null || !(ht["hibakod"] is double)) {
            return 1;
        }
        return System.Convert.ToInt32(ht["hibakod"]);
    }

    /// <summary>
    /// Must run as a long-lived coroutine for Get to have any effect. Each frame it checks the
    /// queue, and with requests waiting holds until the network is Online, giving up the wait when
    /// the controller is not logged in. It then sends the whole queue as one batch and waits for
    /// that batch before looking again, so one queued batch at a time is in flight.
    /// </summary>
    public static System.Collections.IEnumerator StartLoop() {
        while (true) {
            yield return null;
            if (_queuedRequests.Count == 0) {
                continue;
            }
            while (MeldeNor.Networking.NetworkController.Current.Status != MeldeNor.Networking.NetworkStatus.Online)
            {
                if (!MeldeNor.Networking.NetworkController.Current.IsLoggedIn)
                {
                    break;
                }
                yield return null;
            }

            // Without a session, a first request whose action is not 10000 only causes a warning;
            // the batch is still sent.
            if (MusiLocalUser.LocalUser.SessionId == null)
            {
                int actionId = System.Convert.ToInt32(_queuedRequests.Peek().Fields["action"]);
                if (actionId != 10000)
                {
                    Utils.Printf("WARNING: First request is {0} instead of a login request", actionId);
                }
            }

            // Copying then clearing takes everything queued so far; requests added while this
            // batch is in flight, re-queued ones included, go into the next batch.
            QueuedRequest[] tmpRequests = _queuedRequests.ToArray();
            _queuedRequests.Clear();
            Work<System.Collections.ArrayList> batched = Work.Do<System.Collections.ArrayList>(StartDownload(tmpRequests));
            yield return batched;
        }
    }
}
