using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace CyroTix.Mobile.UI.Pages.Card
{
    /// <summary>
    /// Результат сохранения карточек.
    /// </summary>
    public class SaveChangesResult
    {
        /// <summary>
        /// Имя карточки.
        /// </summary>
        public string CardName { get; }
        /// <summary>
        /// Идентификатор карточки.
        /// </summary>
        public Guid CardId { get; }
        /// <summary>
        /// Признак успешности сохранения.
        /// </summary>
        public bool IsSuccess { get; }
        /// <summary>
        /// Сообщение об ошибке при неудачном сохранении.
        /// </summary>
        public string ErrorMessage { get; }

        /// <summary>
        /// Создает результат сохранения карточек.
        /// </summary>
        /// <param name="cardName">Имя карточки.</param>
        /// <param name="cardId">Идентификатор карточки.</param>
        /// <param name="isSuccess">Признак успешности сохранения.</param>
        /// <param name="errorMessage">Сообщение об ошибке при неудачном сохранении.</param>
        public SaveChangesResult(string cardName, Guid cardId, bool isSuccess, string errorMessage = null)
        {
            CardName = cardName;
            IsSuccess = isSuccess;
            CardId = cardId;
            ErrorMessage = errorMessage;
        }
    }

    /// <summary>
    /// Контейнер для сохранения результатов сохранения карточек.
    /// </summary>
    public class SaveChangesResultContainer : IEnumerable<SaveChangesResult>
    {
        /// <summary>
        /// ConcurrentBag lets results be added from several threads at once. Enumeration order is
        /// not the order in which results were added.
        /// </summary>
        private readonly ConcurrentBag<SaveChangesResult> _results = new ConcurrentBag<SaveChangesResult>();
        private readonly int _expectedResultCount;
        private readonly Action<SaveChangesResultContainer> _onCompleteAction;
        /// <summary>
        /// Создает контейнер для сохранения результатов сохранения карточек.
        /// </summary>
        /// <param name="expectedResultCount">Количество элементов результатов. Метод 
        /// <paramref name="onCompleteAction"/> будет вызван после получения всех результатов.</param>
        /// <param name="onCompleteAction">Действие, выолняемое после получения всех результатов.</param>
        public SaveChangesResultContainer(
            int expectedResultCount,
            Action<SaveChangesResultContainer> onCompleteAction)
        {
            // If the count is zero or negative, no add ever matches it, so the action is never
            // run.
            _expectedResultCount = expectedResultCount;
            _onCompleteAction = onCompleteAction;
        }

        /// <summary>
        /// Получает энумератор.
        /// </summary>
        /// <returns>Энумератор.</returns>
        public IEnumerator<SaveChangesResult> GetEnumerator() => _results.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Добавляет результат.
        /// </summary>
        /// <param name="result">Результат.</param>
        public void AddResult(SaveChangesResult result)
        {
            // The count is read after the add, and there is no lock. Two threads adding the last
            // results together can both see the expected count, so the action may run twice.
            _results.Add(result);
            // Equality, not greater-or-equal: the action fires once, on the add that reaches the
            // expected count, and extra results after that do not trigger it again.
            if(_results.Count == _expectedResultCount)
                _onCompleteAction?.Invoke(this);
        }
    }
}
