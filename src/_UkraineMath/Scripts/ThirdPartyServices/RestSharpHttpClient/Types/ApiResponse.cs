using System;
using System.Collections.Generic;

namespace _UkraineMath.Scripts.ThirdPartyServices.RestSharpHttpClient.Types
{
    /// <summary>
    /// Модель для обработки стандартного ответа с данными
    /// </summary>
    [Serializable]
    public class ApiResponse<T>
    {
        /// <summary>
        /// Код состояния ответа
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// Сообщение о результате операции
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Данные ответа
        /// </summary>
        public T Data { get; set; }

        /// <summary>
        /// Дополнительная информация об ошибке
        /// </summary>
        public ApiError Error { get; set; }
    }
/// <summary>
/// Модель для описания ошибки API
/// </summary>
[Serializable]
public class ApiError
{
    /// <summary>
    /// Код ошибки
    /// </summary>
    public string ErrorCode { get; set; }

    /// <summary>
    /// Сообщение об ошибке
    /// </summary>
    public string ErrorMessage { get; set; }

    /// <summary>
    /// Детализация ошибок валидации
    /// </summary>
    public IDictionary<string, string> Details { get; set; }
}
}
