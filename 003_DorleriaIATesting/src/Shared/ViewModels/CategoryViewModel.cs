/*
 * Holds a category, which carries only a title, fixed at construction for a view to bind to.
 */
namespace Dorleria.IA_Testing.Shared.ViewModels
{
    public class CategoryViewModel
    {
        public CategoryViewModel(Category category)
        {
            Category = category;
        }

        public Category Category { get; }
    }

    public class Category
    {
        public string Title { get; set; }
    }
}
