// Stand-in for Unity's Material and Shader (UnityEngine): properties and keywords kept and readable back.
using System.Collections.Generic;

namespace UnityEngine;

public class Shader : Object {
    internal Shader(string name) { this.name = name; }

    // Any name is found; the shader is made on first request.
    public static Shader Find(string name) {
        foreach (var s in AllOfType<Shader>()) if (s.name == name) return s;
        return new Shader(name);
    }
}

public class Material : Object {
    Dictionary<string, Texture> textures = new();
    Dictionary<string, float> floats = new();
    Dictionary<string, Color> colors = new();
    HashSet<string> keywords = new();

    public Material(Shader shader) { this.shader = shader; name = ""; }

    public Material(Material source) {
        shader = source.shader;
        name = source.name;
        CopyFrom(source);
    }

    void CopyFrom(Material source) {
        textures = new(source.textures);
        floats = new(source.floats);
        colors = new(source.colors);
        keywords = new(source.keywords);
    }

    public Shader shader { get; set; }
    public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
    public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

    public bool HasProperty(string name) => textures.ContainsKey(name) || floats.ContainsKey(name) || colors.ContainsKey(name);
    public void SetTexture(string name, Texture value) => textures[name] = value;
    public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
    public void SetFloat(string name, float value) => floats[name] = value;
    public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0f;
    public void SetColor(string name, Color value) => colors[name] = value;
    public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.clear;
    public void EnableKeyword(string keyword) => keywords.Add(keyword);
    public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);

    protected internal override Object CloneObject() {
        var copy = (Material)base.CloneObject();
        copy.CopyFrom(this);
        return copy;
    }
}
