/*
 * Draws questions for a faction without repeats until that faction's pool runs dry. Two lazily
 * filled arrays, one for audience questions and one for plot questions, hold six lists each,
 * indexed by faction id. Every draw removes the chosen question from its list and records its id
 * in GameSession.Current.RemovedQuestions.
 */
using System.Collections.Generic;
using System.Linq;

public static class QuestionsPool
{
    private static List<Question>[] _questions;
    private static List<Question>[] _plotQuestions;

    private static List<Question>[] Questions
    {
        get
        {
            if (_questions == null)
            {
                _questions = new List<Question>[6];

                for (int i = 0; i < 6; i++)
                {
                    GetNewFactionQuestions(ref _questions[i], i, Question.Types.Audience);
                }
            }

            return _questions;
        }
    }

    private static List<Question>[] PlotQuestions
    {
        get
        {
            if (_plotQuestions == null)
            {
                _plotQuestions = new List<Question>[6];

                for (int i = 0; i < 6; i++)
                {
                    GetNewFactionQuestions(ref _plotQuestions[i], i, Question.Types.Plot);
                }
            }

            return _plotQuestions;
        }
    }

    public static Question PullNewQuestion(int factionId, Question.Types type)
    {
        // Only a type with value 0 uses the audience pool; every other type draws from the plot
        // pool.
        return type == 0 ?
            PullNewQuestion(ref Questions[factionId], factionId, type) :
            PullNewQuestion(ref PlotQuestions[factionId], factionId, type);
    }

    private static void GetNewFactionQuestions(ref List<Question> questions, int factionId, Question.Types type)
    {
        questions = DataBase.Instance.Questions.Where(q => q.FactionId == factionId && q.Type == type).ToList();
    }

    private static Question PullNewQuestion(ref List<Question> questions, int factionId, Question.Types type)
    {
        // An empty pool is refilled from the database. The refilled ids are then dropped from
        // RemovedQuestions, so that list only holds questions drawn since the last refill.
        if (questions.Count == 0)
        {
            GetNewFactionQuestions(ref questions, factionId, type);

            var ids =
                GameSession.Current.RemovedQuestions.Join(questions, i => i, q => q.Id, (i, q) => i).ToArray();
            GameSession.Current.RemovedQuestions = GameSession.Current.RemovedQuestions.Where(i => !ids.Contains(i)).ToList();
        }

        Question question = questions.Count == 1 ? questions[0] : questions[Help.Random.Next(questions.Count)];

        questions.Remove(question);
        GameSession.Current.RemovedQuestions.Add(question.Id);

        return question;
    }

    public static Question GetQuestionById(int id)
    {
        // First throws if no question has that id.
        return DataBase.Instance.Questions.Where(q => q.Id == id).First();
    }
}
