// Stand-in for the ink runtime's C# API (Ink.Runtime), which is not served: it hands on to inkjs,
// the served port of the same runtime, run in .NET by Jint. Only the members that Inky calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jint;
using Jint.Native;

namespace Ink.Runtime {
    public class Story {
        static readonly Prepared<Acornima.Ast.Script> inkjs =
            Engine.PrepareScript(new StreamReader(typeof(Story).Assembly.GetManifestResourceStream("ink.js")).ReadToEnd());
        readonly Engine engine = new Engine();
        readonly JsValue story;

        public Story(string json) {
            engine.Execute(inkjs);
            engine.SetValue("json", json);
            story = engine.Evaluate("new inkjs.Story(json)");
            variablesState = new VariablesState { story = this };
            state = new StoryState { story = this };
        }

        public VariablesState variablesState { get; }
        public StoryState state { get; }
        public bool canContinue => story.Get("canContinue").AsBoolean();
        public List<Choice> currentChoices => story.Get("currentChoices").AsArray()
            .Select(c => new Choice { text = c.Get("text").AsString(), index = (int)c.Get("index").AsNumber() }).ToList();

        public string Continue() => Call(null, "Continue").AsString();

        public void ChooseChoiceIndex(int choiceIdx) => Call(null, "ChooseChoiceIndex", choiceIdx);

        public void ChoosePathString(string path) => Call(null, "ChoosePathString", path);

        public void ObserveVariable(string variableName, Action<string, object> observer) =>
            Call(null, "ObserveVariable", variableName, new Action<string, JsValue>((name, value) => observer(name, Value(value))));

        /// <summary>Calls a method of the inkjs story, or of the object under one of its properties.</summary>
        internal JsValue Call(string property, string method, params object[] arguments) {
            var target = property == null ? story : story.Get(property);
            return engine.Invoke(target.Get(method), target, arguments);
        }

        /// <summary>Integral numbers come back as int, as the C# runtime gives them.</summary>
        internal static object Value(JsValue value) =>
            value.IsNumber() && value.AsNumber() % 1 == 0 ? (int)value.AsNumber() : value.ToObject();
    }

    public class Choice {
        public string text;
        public int index;
    }

    public class VariablesState {
        internal Story story;

        public object this[string variableName] {
            get => Story.Value(story.Call("variablesState", "$", variableName));
            set => story.Call("variablesState", "$", variableName, value);
        }
    }

    public class StoryState {
        internal Story story;

        public void ForceEnd() => story.Call("state", "ForceEnd");
    }
}
