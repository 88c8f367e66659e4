/*
 * Backs the question-ordering page: AllQuestions lists every question with a selected flag,
 * OrderQuestionsList the chosen ones in order, and OrderQuestions the posted order string.
 */
using System.Collections.Generic;
using System.Web;

namespace Portal.Areas.SurveyManagement.ViewModels
{
    public class QuestionsOrderViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public string OrderQuestions { get; set; }

        public List<OrderQuestion> OrderQuestionsList { get; set; }

        public List<OrderQuestion> AllQuestions { get; set; }

    }

    public class OrderQuestion
    {
        public string Name { get; set; }
        public long ID { get; set; }
        public bool? IsSelected { get; set; }
    }
}
