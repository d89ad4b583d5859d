public class WheelField {
    WheelFieldType fieldType;
    int coins;
    int boost;
    float startDeg;
    float endDeg;

    public WheelField(WheelFieldType type, int coins, int boost, float startDeg, float endDeg) {
        this.fieldType = type;
        this.coins = coins;
        this.boost = boost;
        this.startDeg = startDeg;
        this.endDeg = endDeg;
    }

    public WheelFieldType getFieldType() {
        return fieldType;
    }

    public int getCoins() {
        return coins;
    }

    // a field whose end is below its start wraps past 0 degrees
    bool wrapsPastZero() {
        return endDeg < startDeg;
    }

    public float getMiddlePoint() {
        if (wrapsPastZero()) {
            float middle = (startDeg + endDeg + 360f) / 2f;
            return middle >= 360f ? middle - 360f : middle;
        }
        return (startDeg + endDeg) / 2f;
    }

    public bool pointBetween(float deg) {
        if (wrapsPastZero()) {
            return deg >= startDeg || deg < endDeg;
        }
        return deg >= startDeg && deg < endDeg;
    }
}
