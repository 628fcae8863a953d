/*
 * An envelope for a data call. It starts as type Succes with an empty title and message, and
 * carries a typed Result.
 */
using System;

namespace SybeDex.DAL.Data
{
    public class DataResponse<T>
    {
        public DataResponseType Type { get; set; }

        public string MessageTitle { get; set; }

        public string Message { get; set; }

        public T Result { get; set; }

        public DataResponse()
        {
            this.MessageTitle = "";
            this.Message = "";
            this.Type = DataResponseType.Succes;
        }
    }
}
