/*
 * Tests for three framework pieces: the language pack's line parsing, TaskList handing one result
 * to every pending waiter, and Entity adding, finding and removing components inside a scene
 * opened by Frames.Scene.
 */
using ETModel;
using Xunit;

namespace Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void LanguagePackFindsKeysAndSkipsCommentsAndBadLines()
        {
            LangPack pack = new LangPack(false);
            // The input has a comment line, an escaped "\n" that must become a real newline, a
            // CRLF ending, a line with no comma, and a value whose later commas stay in the text
            // because only the first comma splits key from value.
            pack.LoadPack("# comment\nmodel_loading,Loading\\nplease wait\r\nbadline\nmodel_load_ui,UI,with comma\n");
            Assert.Equal("Loading\nplease wait", pack["model_loading"]);
            Assert.Equal("UI,with comma", pack["model_load_ui"]);
            Assert.False(pack.has("badline"));
            Assert.Equal("", pack["missing"]);
        }

        [Fact]
        public void TaskListCompletesEveryWaiterOnFlush()
        {
            TaskList<int> list = new TaskList<int>();
            ETTask<int> a = list.AddTask();
            ETTask<int> b = list.AddTask();
            Assert.False(a.IsCompleted);
            list.FlushResult(7);
            Assert.Equal(7, a.Result);
            Assert.Equal(7, b.Result);
            // A flush also empties the list, so a waiter added afterwards stays pending.
            Assert.False(list.AddTask().IsCompleted);
        }

        [Fact]
        public void EntityRunsAwakeOnAddAndDisposesChildrenOnRemove()
        {
            using System.IDisposable scene = Frames.Scene();
            Entity entity = new Entity();
            TestEntity child = entity.AddComponent<TestEntity>();
            Assert.Same(child, entity.GetComponent<TestEntity>());
            Assert.Throws<System.Exception>(() => entity.AddComponent<TestEntity>());
            entity.RemoveComponent<TestEntity>();
            Assert.True(child.IsDisposed);
            Assert.Null(entity.GetComponent<TestEntity>());
        }

        public class TestEntity : Entity
        {
        }
    }
}
