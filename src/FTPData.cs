/*
 * FTPData: messages for an outside system, queued as rows of the outbox table in the caller's
 * transaction (the transfer itself is not part of this program).
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;

public class FTPData
{
    /// <summary>
    /// A message of a type with its values, given as name, value, name, value...
    /// </summary>
    public class OutboxMessage
    {
        public string Type;
        public Dictionary<string, object> Values = new Dictionary<string, object>();

        public OutboxMessage(string type, params object[] keyValuePairs)
        {
            Type = type;
            for (int i = 0; i + 1 < keyValuePairs.Length; i += 2)
            {
                object v = keyValuePairs[i + 1];
                Values[keyValuePairs[i].ToString()] = v is DTime ? (object)((DTime)v).Value : v;
            }
        }
    }

    public static bool CreateOutboxMessage(IDbConnection conn, IDbTransaction tran, string destination, OutboxMessage message, ref string err)
    {
        IDbCommand cmd = SqlMacros.QueryCommand("insert into outbox(destination,type,data,created) values(@d,@t,@v,now())", conn, tran)
            .With("@d", destination).With("@t", message.Type).With("@v", JsonConvert.SerializeObject(message.Values));
        return Sql.Record.ExecuteOnRow(cmd, ref err);
    }
}
